// Stand-in for Unity's UI, event system and standard image effects (UnityEngine.UI.dll,
// UnityStandardAssets), and for the UI plugin's tweener and particle types the project names: the
// UI draws nothing and raises no input by itself; the tweener runs for real over frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> m_calls = new List<Action>();

        public void AddListener(Action call) { m_calls.Add(call); }
        public void RemoveListener(Action call) { m_calls.Remove(call); }
        public void Invoke() { foreach (var call in m_calls.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }

    public class GraphicRaycaster : Behaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public class PostEffectsBase : MonoBehaviour
    {
    }

    public class GlobalFog : PostEffectsBase
    {
    }
}

/// <summary>
/// Plays a tween over duration seconds, frame by frame, calling OnStep with the progress 0..1.
/// </summary>
public abstract class UITweener : UnityEngine.MonoBehaviour
{
    public float duration = 1;
    float m_factor;
    bool m_forward = true;
    bool m_playing;

    public float tweenFactor { get { return m_factor; } }

    public void Play(bool forward)
    {
        m_forward = forward;
        m_playing = true;
        enabled = true;
    }

    /// <summary>
    /// Jumps to factor at once; finish stops the tween there.
    /// </summary>
    public void SampleAt(float factor, bool finish)
    {
        m_factor = UnityEngine.Mathf.Clamp01(factor);
        OnStep(m_factor, factor);
        if (finish) m_playing = false;
    }

    protected virtual void Update()
    {
        if (!m_playing) return;
        float step = duration > 0 ? UnityEngine.Time.deltaTime / duration : 1;
        float factor = UnityEngine.Mathf.Clamp01(m_factor + (m_forward ? step : -step));
        SampleAt(factor, factor == (m_forward ? 1 : 0));
    }

    protected abstract void OnStep(float factor, float orign);
}

/// <summary>
/// One particle of a UI particle effect.
/// </summary>
public class UIParticle
{
    public UnityEngine.Vector3 position;
    public UnityEngine.Color color;
    public float size;
}
