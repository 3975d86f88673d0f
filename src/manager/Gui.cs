using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides the UI frames. A frame named by a string is a script frame: an LSharpFrame whose
/// logic is the script class of that name; a frame named by its type is that component. Each frame
/// is an object under the UI root, made on first show and reused.
/// </summary>
public class GuiManager : Singleton<GuiManager>
{
    readonly GameObject m_root = new GameObject("UI");
    readonly Dictionary<string, Component> m_frames = new Dictionary<string, Component>();

    public object ShowFrame(string name, object param)
    {
        Component frame;
        if (!m_frames.TryGetValue(name, out frame) || !frame)
        {
            var go = new GameObject(name);
            go.transform.parent = m_root.transform;
            var script = go.AddComponent<garderel.LSharpScript.LSharpFrame>();
            script.Bind(name);
            m_frames[name] = frame = script;
        }
        Show(frame);
        return frame;
    }

    public T ShowFrame<T>() where T : Component
    {
        string name = typeof(T).Name;
        Component frame;
        if (!m_frames.TryGetValue(name, out frame) || !frame)
        {
            var go = new GameObject(name);
            go.transform.parent = m_root.transform;
            m_frames[name] = frame = go.AddComponent<T>();
            var gui = frame as GuiFrame;
            if (gui != null) gui.OnInitialize();
        }
        Show(frame);
        return (T)frame;
    }

    void Show(Component frame)
    {
        frame.gameObject.SetActive(true);
        var script = frame as LSharpAPI;
        if (script != null) script.OnShow();
    }

    /// <summary>
    /// Hides the frame; a frame that releases itself when hidden is destroyed.
    /// </summary>
    public void HideFrame(object frame)
    {
        var c = frame as Component;
        if (!c) return;
        var script = c as LSharpAPI;
        if (script != null) script.OnHide();
        var gui = c as IGuiFrame;
        if (gui != null && gui.AutoRelease)
        {
            m_frames.Remove(c.gameObject.name);
            UnityEngine.Object.Destroy(c.gameObject);
        }
        else
        {
            c.gameObject.SetActive(false);
        }
    }

    public bool IsShown(string name)
    {
        Component frame;
        return m_frames.TryGetValue(name, out frame) && frame && frame.gameObject.activeSelf;
    }
}

/// <summary>
/// A component that script logic can be reached through by method name.
/// </summary>
public class BehaviorWrapper : MonoBehaviour
{
}

/// <summary>
/// A component driven by a script class: the script is made when the component is bound to its
/// name, and its OnInitialize, OnShow, OnHide and OnUnInitialize follow the component.
/// </summary>
public class LSharpAPI : BehaviorWrapper, IInvokable
{
    readonly ILSharpAPI m_api = LSharpAPIImpl.New();

    public object hotfixScript { get { return m_api.hotfixScript; } }

    public void Bind(string name)
    {
        m_api.OnInitialize(LSharpAPIImpl.RegularType(name), this);
    }

    public void OnShow() { m_api.OnShow(); }
    public void OnHide() { m_api.OnHide(); }

    protected void OnDestroy()
    {
        m_api.OnUnInitialize();
    }

    public object CarefullyInvoke(string methodName, params object[] objs)
    {
        // A frame without its script class does nothing, as LSharpAPIImpl's own hooks do.
        return m_api.hotfixScript == null ? null : m_api.CarefullyInvoke(methodName, objs);
    }

    public object GetMethod(string methodName, params Type[] types)
    {
        return m_api.GetMethod(methodName, types);
    }

    public object Invoke(object method, params object[] objs)
    {
        return m_api.Invoke(method, objs);
    }
}

/// <summary>
/// A script-driven item inside a frame.
/// </summary>
public class LSharpItemPanel : LSharpAPI
{
}

/// <summary>
/// A frame written in C#.
/// </summary>
public class GuiFrame : MonoBehaviour
{
    public virtual void OnInitialize()
    {
    }
}

public interface IListBase { }
public interface IGuiList<TValue> : IListBase { }
public interface ITreeItem<TTreeItem, TValue> { }
public interface ISuperLogic<TItem, TValue> { }
