/*
 * Forwards pointer events by name to the first BehaviorWrapper on the object that implements
 * IInvokable, and derives a long press from how long the pointer is held. OnPointerDown starts
 * timing. Update fires OnLongPress once the hold exceeds longPressTime, unless the pointer was
 * judged to have moved. Pointer up or exit resets the timer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace garderel.ui
{
    public class Tipable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public float longPressTime = 0.3f;

        /// <summary>
        /// Time at which the current press began, or -1 when no press is held.
        /// </summary>
        private float m_pressAt = -1f;
        private IInvokable script;
        private bool pressMoved = false;
        private bool isClick = false;
        private Vector2 position;

        void Awake()
        {
            foreach (var item in GetComponents<BehaviorWrapper>())
            {
                script = item as IInvokable;
                if (script != null)
                {
                    break;
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (script != null)
            {
                script.CarefullyInvoke("OnPointerEnter");
            }
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            pressMoved = false;
            m_pressAt = -1f;
            if (script != null)
            {
                script.CarefullyInvoke("OnPointerExit");
            }
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            if (script != null)
            {
                position = eventData.pressPosition;
                if (!pressMoved)
                {
                    pressMoved = UserInput.JudgeMoved(eventData.pressPosition - eventData.position);
                }
                m_pressAt = Time.time;
                script.CarefullyInvoke("OnPointerDown");
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            pressMoved = false;
            m_pressAt = -1f;
            if (script != null)
            {
                script.CarefullyInvoke("OnPointerUp");
            }
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isClick && script != null)
            {
                script.CarefullyInvoke("OnPointerClick");
            }
            
        }

        void Update()
        {
            // OnLongPress fires on every frame while the press lasts past the threshold, because
            // m_pressAt is not reset here.
            if (script != null && !pressMoved && m_pressAt > 0 && Time.time > m_pressAt + longPressTime)
            {
                script.CarefullyInvoke("OnLongPress");
                // Clearing isClick makes OnPointerClick drop a click while a long press is firing,
                // and any other frame sets it again.
                isClick = false;
            }
            else
            {
                isClick = true;
            }
        }
    }
}
