/*
 * Drives a scene switch behind a loading frame. Begin enters the map and shows the frame. The
 * scene manager's completion callback ends the switch. CompleteSwitch runs the caller's callback
 * and schedules the frame to hide.
 */
using System;
using System.Collections;
using UnityEngine;

namespace garderel
{
public class LoadingManager : ISceneLoad
{
    public static string loadingframe;
    public static string defaultframe = "LoadingFrame";
    private bool m_autoSet;
    private Action m_done;
    private bool m_switching;
    private float m_time;
    
    public void Begin(string scene, Func<GameObject, IEnumerator> prepare, bool autoSet, Action done)
    {
        m_autoSet = autoSet;
        m_done = done;
        m_switching = true;
        SceneManager.Instance.onComplete.Add(OnComplete);
        SceneManager.Inst().EnterMap(GamePath.asset.scene.map + "/" + scene, scene, prepare);
        GuiManager.Instance.ShowFrame(string.IsNullOrEmpty(loadingframe) ? defaultframe : loadingframe, null);
    }

    public void SubLeave()
    {
        SceneManager.Instance.LeaveMap();
        SceneManager.Instance.onComplete.Rmv(OnComplete);
    }

    private void OnComplete()
    {
        m_switching = false;
        // Without autoSet the caller must call CompleteSwitch itself once loading finishes.
        if(m_autoSet)
        {
            CompleteSwitch();
        }
    }

    public bool IsSwitching()
    {
        // Stays true for half a second after CompleteSwitch, while the frame is being hidden.
        return m_switching || Time.time < m_time;
    }

    public void CompleteSwitch()
    {
        m_time = Time.time + 0.5f;
        m_done();
        IGuiFrame frame = GuiManager.Inst().ShowFrame(string.IsNullOrEmpty(loadingframe) ? defaultframe : loadingframe, null) as IGuiFrame;
        frame.CarefullyInvoke("HideAtTime", new object[] { m_time });
        // Clearing it makes the next load use defaultframe unless loadingframe is set again.
        loadingframe = null;
    }
    
}
}
