/*
 * Loads fonts on request and caches them by name, so each name is loaded at most once per manager.
 * Arial comes from Unity's built-in resources; any other name comes from the preload font bundle.
 */
using UnityEngine;
using System.Collections.Generic;

public class FontManager : Singleton<FontManager> {
    public const string defaultFont = "FounderBlack";

    /// <summary>
    /// 游戏启动初始化
    /// </summary>
    public void StartGame() {
    }
    /// <summary>
    /// 游戏性退出时的清理
    /// </summary>
    public void StopGame() {
    }

    Dictionary<string, Font> m_fonts = new Dictionary<string, Font>();

    public Font Find(string name, string postfix = null) {
        if (string.IsNullOrEmpty(name)) {
            name = defaultFont;
        }

        Font f;
        // The cache is keyed by name alone, so a later call with a different postfix returns the
        // font cached under the first call.
        if (m_fonts.TryGetValue(name, out f)) {
            return f;
        }

        if (string.IsNullOrEmpty(postfix)) {
            postfix = EX.TTF;
        }

        if (name == "Arial") {
            f = Resources.GetBuiltinResource<Font>("Arial.ttf");
        } else {
            f = BundleManager.Instance.LoadSync<Font>(GamePath.asset.preload.font, name + postfix);
        }

        m_fonts.Add(name, f);

        return f;
    }
}
