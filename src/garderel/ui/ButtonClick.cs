/*
 * Gives a UI element press feedback: a click plays its clip through MusicManager, pressing plays
 * the UITweener forward, and releasing samples it at 0 to snap back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using garderel;

namespace garderel.ui
{
    public class ButtonClick : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public AudioClip clip = null;
        public UITweener tweener;

        private void Awake()
        {
            // Replaces any tweener set in the inspector with this object's own UITweener, or with
            // null if it has none.
            tweener = GetComponent<UITweener>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            MusicManager.Inst().PlaySound(clip);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (tweener)
            {
                tweener.Play(true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (tweener)
            {
                tweener.SampleAt(0, true);
            }
        }
    }
}
