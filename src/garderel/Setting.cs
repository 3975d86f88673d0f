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

            // The loaded value is capped at 100, the default. Only the upper bound is enforced.
            if (musicVolumn > 100) {
                musicVolumn = 100;
            }

            if (soundVolumn > 100) {
                soundVolumn = 100;
            }
        }

        public void Save() {
            // The same cap before writing, so PlayerPrefs never receives a value above 100.
            if (musicVolumn > 100) {
                musicVolumn = 100;
            }

            if (soundVolumn > 100) {
                soundVolumn = 100;
            }

            PlayerPrefs.SetInt("musicVolumn", musicVolumn);
            PlayerPrefs.SetInt("soundVolumn", soundVolumn);
        }
    }
}
