/*
 * Holds two MonoBehaviours. One keeps its object alive across scene loads, and FrameParam holds
 * per-frame display flags and animation choices set on the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameObjectNotDestory : MonoBehaviour
{
    void Awake()
    {
        GameObject.DontDestroyOnLoad(this);
    }
}

public class FrameParam : MonoBehaviour
{
    public bool transparentMessage = false;
    public bool fullscreen = false;
    public bool autoRelease = false;
    public bool firstLevelFrame = false;
    public bool topMost = false;

    public enum DisplayAnim
    {
        None,
        FirstLevelFrame,
        PopFrame,
    }
    public DisplayAnim displayAnim = DisplayAnim.None;
    public bool hideAnimEnable = false;
}
