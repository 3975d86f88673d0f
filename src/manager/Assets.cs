using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads assets from bundles. There are no bundles here: every asset is a blank placeholder of the
/// asked type, named after it.
/// </summary>
public class BundleManager : Singleton<BundleManager>
{
    public T LoadSync<T>(string path, string name) where T : UnityEngine.Object
    {
        if (typeof(T) == typeof(GameObject)) return (T)(UnityEngine.Object)new GameObject(name);
        if (typeof(T) == typeof(Material)) return (T)(UnityEngine.Object)new Material(Shader.Find(name));
        if (typeof(T) == typeof(Texture2D)) return (T)(UnityEngine.Object)new Texture2D(1, 1) { name = name };
        var asset = (T)Activator.CreateInstance(typeof(T), true);
        asset.name = name;
        return asset;
    }
}

/// <summary>
/// Makes and keeps the scene objects of models and effects; objects are blank placeholders from
/// BundleManager.
/// </summary>
public class GameObjPool : Singleton<GameObjPool>
{
    public GameObject CreateObjSync(string ab, string name, bool active = true)
    {
        var go = BundleManager.Inst().LoadSync<GameObject>(ab, name);
        go.AddComponent<_PoolMarker>();
        go.SetActive(active);
        return go;
    }

    public void DestroyObj(GameObject go)
    {
        if (go) UnityEngine.Object.Destroy(go);
    }

    public AnimationClip LoadAnim(string ab, string name)
    {
        return new AnimationClip() { name = name };
    }

    public AudioClip LoadAudioSync(string path, string name)
    {
        return AudioClip.Create(name, 0, 1, 16000, false);
    }
}

/// <summary>
/// UI sprites by name; blank placeholders.
/// </summary>
public class SpritesManager : Singleton<SpritesManager>
{
    readonly Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

    public Sprite Find(string name)
    {
        Sprite sprite;
        if (!m_sprites.TryGetValue(name, out sprite)) m_sprites.Add(name, sprite = new Sprite() { name = name });
        return sprite;
    }
}

/// <summary>
/// Plain downloads over WWW.
/// </summary>
public class DownloadManager : Singleton<DownloadManager>
{
    /// <summary>
    /// Waits for url at most timeOut seconds, then calls done with the download and whether it
    /// succeeded.
    /// </summary>
    public IEnumerator DownloadFileWithTimeout(string url, float timeOut, Action<WWW, bool> done)
    {
        var www = new WWW(url);
        float end = Time.realtimeSinceStartup + timeOut;
        while (!www.isDone && Time.realtimeSinceStartup < end) yield return null;
        done(www, www.isDone && string.IsNullOrEmpty(www.error));
    }
}

/// <summary>
/// Plays sounds; there is no audio output, so each play is written to the log.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    public void PlaySound(AudioClip clip)
    {
        if (clip) UnityEngine.Debug.Log("[sound] " + clip.name);
    }

    public void PlaySound(string name)
    {
        if (!string.IsNullOrEmpty(name)) UnityEngine.Debug.Log("[sound] " + name);
    }

    public void MicrophonePlay(AudioClip clip, int samples)
    {
        if (clip) UnityEngine.Debug.Log("[voice] " + clip.name + " " + samples + " samples");
    }
}

/// <summary>
/// Shaders the client swaps in at run time.
/// </summary>
public static class RenderManager
{
    public static class shader
    {
        public static readonly Shader unreal = Shader.Find("unreal");
    }
}

/// <summary>
/// The main camera and the effects on it.
/// </summary>
public class CameraControl : Singleton<CameraControl>
{
    readonly GameObject m_camera = new GameObject("MainCamera");

    public CameraControl()
    {
        Camera.main = m_camera.AddComponent<Camera>();
    }

    /// <summary>
    /// The effect component of that type on the camera, added on first use.
    /// </summary>
    public T GetScript<T>() where T : Component
    {
        return m_camera.GetComponent<T>() ?? m_camera.AddComponent<T>();
    }

    public void TriggerPostEffect<T>(bool enable) where T : Behaviour
    {
        GetScript<T>().enabled = enable;
    }

    /// <summary>
    /// Nothing is drawn, so a shake is only written to the log.
    /// </summary>
    public void PlayShake(ShakeParam param)
    {
        UnityEngine.Debug.Log("[shake] " + param.shakeType + " " + param.duration);
    }
}
