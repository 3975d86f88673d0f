using UnityEngine;
using Util;

/// <summary>
/// One visual effect: a pooled object that is placed, played and, when asked, destroyed once its
/// duration has passed on the chosen clock. The stand-in's effects are blank placeholders, so
/// playing one only places and shows it.
/// </summary>
public class FXControl : MonoBehaviour
{
    /// <summary>
    /// Seconds the effect lasts at normal speed. A blank placeholder has no length of its own, so it
    /// is 0 unless the caller sets it.
    /// </summary>
    public float duration;
    /// <summary>
    /// Playback speed; at 2 the effect lasts half its duration.
    /// </summary>
    public float speedUp = 1f;

    TimeType m_timeType;
    float m_endMs = -1;

    /// <summary>
    /// Makes the effect from the pool, shown or hidden as active says, as GameObjPool makes objects.
    /// </summary>
    public static FXControl Create(string ab, string name, bool active = true)
    {
        var go = GameObjPool.Inst().CreateObjSync(ab, name, active);
        return go.GetComponent<FXControl>() ?? go.AddComponent<FXControl>();
    }

    /// <summary>
    /// Gives the effect back to the pool; an effect already destroyed is left alone.
    /// </summary>
    public static void Destroy(FXControl fx)
    {
        if (!fx) return;
        fx.m_endMs = -1;
        GameObjPool.Inst().DestroyObj(fx.gameObject);
    }

    /// <summary>
    /// Shows the effect at a world position, on its own; it stays until Destroy.
    /// </summary>
    public void Play(Vector3 position)
    {
        transform.parent = null;
        transform.position = position;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the effect on a transform, which it then follows; it stays until Destroy.
    /// </summary>
    public void Play(Transform parent)
    {
        transform.Show(parent);
    }

    public void PlayAutoDestroy(Vector3 position, TimeType timeType)
    {
        Play(position);
        DestroyAfterDuration(timeType);
    }

    public void PlayAutoDestroy(Vector3 position, Quaternion rotation, TimeType timeType)
    {
        Play(position);
        transform.rotation = rotation;
        DestroyAfterDuration(timeType);
    }

    public void PlayAutoDestroy(Transform parent, TimeType timeType)
    {
        Play(parent);
        DestroyAfterDuration(timeType);
    }

    /// <summary>
    /// The deadline is duration / speedUp from now on the TimerManager clock of that type, so a
    /// SyncTime effect follows the fight's clock.
    /// </summary>
    void DestroyAfterDuration(TimeType timeType)
    {
        m_timeType = timeType;
        m_endMs = TimerManager.Inst().TimeGet(timeType) + duration * 1000 / speedUp;
    }

    /// <summary>
    /// Checked every frame: past the deadline, or with the clock stopped (a negative reading, as
    /// SyncTime is outside a fight), the effect is destroyed.
    /// </summary>
    void Update()
    {
        if (m_endMs < 0) return;
        var now = TimerManager.Inst().TimeGet(m_timeType);
        if (now >= m_endMs || now < 0) Destroy(this);
    }
}
