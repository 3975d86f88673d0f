/*
 * Passes pointer click, press, release, exit and drag events from Unity's event system to an
 * ITouchMessage receiver, and adds a long-press signal on top. A press records the real-time
 * clock, while release, exit or any drag step sets it back to zero. Each frame, Update checks
 * whether the press has lasted past the threshold and, if so, calls OnStationary with the press's
 * event data. While message is null no events are forwarded, but the press timing still runs.
 */
namespace garderel.LSharpScript
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    public class TouchMessageFrame : LSharpFrame, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private const float LongPressDuration = 0.3f; //长按判定时间，单位s
        private float LongPressTime = 0.0f; //长按用的时间记录
        /// <summary>
        /// Kept from OnPointerDown so that OnStationary, which runs outside any pointer event, has
        /// the press's pointer data to pass on.
        /// </summary>
        private PointerEventData m_ev;
        /// <summary>
        /// Zero means no press is in progress, and any stored time above zero counts as a held
        /// press.
        /// </summary>
        public bool LongPressBegin { get { return LongPressTime > 0; } }

        public ITouchMessage message { get; set; }

        public void OnPointerClick(PointerEventData ev)
        {
            if(message != null)
            {
                message.OnPointerClick(ev);
            }
        }

        public void OnPointerDown(PointerEventData ev)
        {
            m_ev = ev;
            // realtimeSinceStartup ignores Time.timeScale, so a long press still reaches its
            // threshold while the game is paused.
            LongPressTime = Time.realtimeSinceStartup;
            if (message != null)
            {
                message.OnPointerDown(ev);
            }
        }

        public void OnPointerUp(PointerEventData ev)
        {
            if (message != null)
            {
                message.OnPointerUp(ev);
            }
            // The reset runs after the receiver's OnPointerUp, whereas OnPointerExit resets before
            // forwarding.
            OnPointerRelease();
        }

        public void OnPointerExit(PointerEventData ev)
        {
            OnPointerRelease();
            if (message != null)
            {
                message.OnPointerExit(ev);
            }
        }

        public void OnBeginDrag(PointerEventData ev)
        {
            if (message != null)
            {
                message.OnBeginDrag(ev);
            }
        }

        public void OnDrag(PointerEventData ev)
        {
            // Any drag movement cancels the long press, so a slow drag never turns into
            // OnStationary. OnBeginDrag alone does not reset it.
            LongPressTime = 0.0f;
            if (message != null)
            {
                message.OnDrag(ev);
            }
        }

        public void OnEndDrag(PointerEventData ev)
        {
            if (message != null)
            {
                message.OnEndDrag(ev);
            }
        }

        void Update()
        {
            OnUpdate();
        }

        /// <summary>
        /// Unity does not call OnUpdate by that name, so Update calls it every frame. For a press at
        /// 10.0s, OnStationary fires on every call after 10.3s until release, exit or drag.
        /// </summary>
        public void OnUpdate()
        {
            if (LongPressBegin && 
                Time.realtimeSinceStartup > LongPressTime + LongPressDuration)
            {//长按事件由Update处理
                if(message != null)
                {
                    // This call repeats every frame for as long as the press is held, so the
                    // receiver gets many calls rather than one.
                    message.OnStationary(m_ev);
                }
            }
        }

        void OnPointerRelease()
        {
            LongPressTime = 0.0f;
        }
    }
}
