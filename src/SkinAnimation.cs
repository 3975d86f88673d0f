using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util;

/// <summary>
/// Plays a unit model's legacy clips by name. The stand-in's clips are blank: they hold no keys,
/// so each lasts 0 s and has no wrap mode of its own (WrapMode.Default).
/// </summary>
public class SkinAnimation
{
    readonly Dictionary<string, AnimationClip> m_clips = new Dictionary<string, AnimationClip>();
    readonly CoroutineHelper m_cor = new CoroutineHelper();
    string m_playing;
    bool m_frozen;

    /// <summary>
    /// Takes the model's clips by name (nothing is posed on the stand-in); the list may be reused
    /// by the caller afterwards.
    /// </summary>
    public void Initialize(Transform model, List<AnimationClip> clips, AnimationCullingType culling)
    {
        UnInitialize();
        for (int i = 0; i < clips.Count; ++i) m_clips[clips[i].name] = clips[i];
    }

    public void UnInitialize()
    {
        Stop();
        m_clips.Clear();
        m_frozen = false;
    }

    /// <summary>
    /// Stops the clip playing and any clip waiting to follow it.
    /// </summary>
    public void Stop()
    {
        m_cor.StopAll();
        m_playing = null;
    }

    /// <summary>
    /// Plays the clip from its start and returns the seconds it takes at that speed; a clip the
    /// model lacks plays nothing and takes 0.
    /// </summary>
    public float Play(string anim, float speed)
    {
        Stop();
        if (!m_clips.ContainsKey(anim)) return 0;
        m_playing = anim;
        return speed > 0 ? GetAnimationLength(anim) / speed : GetAnimationLength(anim);
    }

    /// <summary>
    /// Plays anim, then then once anim has run its length (held while frozen); returns anim's
    /// seconds at that speed.
    /// </summary>
    public float FinishWith(string anim, string then, float speed = 1f)
    {
        float sec = Play(anim, speed);
        m_cor.StartCoroutine(Then(sec, then));
        return sec;
    }

    IEnumerator Then(float sec, string then)
    {
        yield return garderel.WaitSeconds.Delay(sec);
        while (m_frozen) yield return null;
        m_playing = m_clips.ContainsKey(then) ? then : null;
    }

    /// <summary>
    /// Switches to the clip over sec seconds; there is no pose to blend, so it plays at once.
    /// </summary>
    public void CrossFade(string anim, float sec)
    {
        Play(anim, 1f);
    }

    public WrapMode GetAnimationWrapMode(string anim)
    {
        return WrapMode.Default;
    }

    /// <summary>
    /// Seconds of the clip: 0 for a blank clip or one the model lacks.
    /// </summary>
    public float GetAnimationLength(string anim)
    {
        return 0f;
    }

    /// <summary>
    /// Holds the current pose until UnfreezeAnimation.
    /// </summary>
    public void FreezeAnimation()
    {
        m_frozen = true;
    }

    public void UnfreezeAnimation()
    {
        m_frozen = false;
    }
}
