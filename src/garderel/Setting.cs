using UnityEngine;

namespace garderel {
    public class Setting {
        public int musicVolumn = 100; // 音乐声量
        public int soundVolumn = 100; // 音效声量
        
        public void Load() {
            if (PlayerPrefs.HasKey("musicVolumn")) {
                musicVolumn = PlayerPrefs.GetInt("musicVolumn");
            }

            if (PlayerPrefs.HasKey("soundVolumn")) {
                soundVolumn = PlayerPrefs.GetInt("soundVolumn");
            }

            // The loaded value is capped at 25, so the default 100 becomes 25 on Load. Only the
            // upper bound is enforced.
            if (musicVolumn > 25) {
                musicVolumn = 25;
            }

            if (soundVolumn > 25) {
                soundVolumn = 25;
            }
        }

        public void Save() {
            // The same cap before writing, so PlayerPrefs never receives a value above 25.
            if (musicVolumn > 25) {
                musicVolumn = 25;
            }

            if (soundVolumn > 25) {
                soundVolumn = 25;
            }

            PlayerPrefs.SetInt("musicVolumn", musicVolumn);
            PlayerPrefs.SetInt("soundVolumn", soundVolumn);
        }
    }
}
