/*
 * Keeps a list of actions that run after this camera renders, publishes the last instance to reach
 * Awake as Instance, and sets up the outline effect's shaders.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraPostEffectManager : MonoBehaviour
{
    public List<System.Action> postRenders = new List<System.Action>();
    public void AddPostRender(System.Action action)
    {
        postRenders.Add(action);
    }

    public static CameraPostEffectManager Instance { get; private set; }
    public static CameraPostEffectManager Inst()
    {
        return Instance;
    }

    void Awake()
    {
        Instance = this;
    }

    void OnPostRender()
    {
        // Runs the newest action first and then empties the list, so each action fires after one
        // render only.
        for (int i = postRenders.Count - 1; i >= 0; --i)
        {
            postRenders[i]();
        }
        postRenders.Clear();
    }

    public void AfterInit()
    {
        // Needs an OutlinePostEffect on the same GameObject, which is given freshly loaded shaders
        // and a new material and is left disabled.
        OutlinePostEffect outlineEffectCtr = GetComponent<OutlinePostEffect>();
        Shader outlinePrePassShader = Singleton<BundleManager>.Inst().LoadSync<Shader>(GamePath.asset.preload.shader, "OutlinePrePass" + EX.SHADER);
        Shader outlinePostEffectShader = Singleton<BundleManager>.Inst().LoadSync<Shader>(GamePath.asset.preload.shader, "OutLinePostEffect" + EX.SHADER);
        outlineEffectCtr.outlineShader = outlinePrePassShader;
        outlineEffectCtr._Material = new Material(outlinePostEffectShader);
        outlineEffectCtr.enabled = false;
    }
}
