using System;
using System.Collections;
using UnityEngine;
using Util;

/// <summary>
/// Switches the map scene. There are no scene files here: a scene is a root object named after it,
/// prepared by the caller's coroutine; onComplete fires when that ends.
/// </summary>
public class SceneManager : Singleton<SceneManager>
{
    readonly CoroutineHelper m_cor = new CoroutineHelper();
    GameObject m_root;
    int m_progress = 100;

    public readonly ParamActions onComplete = new ParamActions();

    public GameObject root { get { return m_root; } }

    public void EnterMap(string path, string scene, Func<GameObject, IEnumerator> prepare)
    {
        LeaveMap();
        m_progress = 0;
        m_root = new GameObject(scene);
        m_cor.StartCoroutine(Prepare(prepare));
    }

    IEnumerator Prepare(Func<GameObject, IEnumerator> prepare)
    {
        m_progress = 50;
        if (prepare != null) yield return prepare(m_root);
        m_progress = 100;
        onComplete.Fire();
    }

    public void LeaveMap()
    {
        m_cor.StopAll();
        if (m_root) UnityEngine.Object.Destroy(m_root);
        m_root = null;
    }

    /// <summary>
    /// Percent of the current switch done.
    /// </summary>
    public int LoadingProgress()
    {
        return m_progress;
    }
}
