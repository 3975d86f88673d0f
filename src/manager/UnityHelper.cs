using UnityEngine;

public static class UnityHelper
{
    /// <summary>
    /// The first descendant of that name, depth first, or null.
    /// </summary>
    public static Transform FindChild(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            var child = parent.GetChild(i);
            if (child.gameObject.name == name) return child;
            var found = FindChild(child, name);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>
    /// Destroys the object without running the client's own release of it.
    /// </summary>
    public static void DestroyGameObjectNoUnInit(GameObject go)
    {
        if (go) Object.Destroy(go);
    }
}

public static class DebugWindow
{
    public static void debug(string text)
    {
        UnityEngine.Debug.Log("[debug] " + text);
    }
}

public static class UserInput
{
    /// <summary>
    /// Pixels a press may move and still count as a tap.
    /// </summary>
    public const float MoveThreshold = 10;

    public static bool JudgeMoved(Vector2 delta)
    {
        return delta.magnitude > MoveThreshold;
    }
}

public static class TransformExtensions
{
    /// <summary>
    /// Puts the object at the parent's origin and shows it.
    /// </summary>
    public static void Show(this Transform t, Transform parent)
    {
        t.parent = parent;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.gameObject.SetActive(true);
    }

    public static void Show(this Transform t, bool children)
    {
        t.gameObject.SetActive(true);
    }

    public static void Hide(this Transform t, bool children)
    {
        t.gameObject.SetActive(false);
    }

    public static void ShowHide(this Transform t, bool show, bool children = true)
    {
        t.gameObject.SetActive(show);
    }

    public static void SetLayerRecursively(this Transform t, int layer)
    {
        t.gameObject.layer = layer;
        for (int i = 0; i < t.childCount; ++i) t.GetChild(i).SetLayerRecursively(layer);
    }
}
