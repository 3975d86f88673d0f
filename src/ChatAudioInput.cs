/*
 * Turns pointer gestures on this UI rectangle into calls on the assigned input. A press inside
 * starts recording, a release inside stops it and a release outside cancels it; leaving or
 * re-entering the rectangle while recording calls Canceling or Resuming.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// 聊天录音面板
[RequireComponent(typeof(RectTransform))]
public class ChatAudioInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public RectTransform rect;
    /// <summary>
    /// Must be assigned before any pointer event arrives, since Awake fills in only rect.
    /// </summary>
    public IChatAudioInput input;

    void Awake()
    {
        // Falls back to this object's own RectTransform, which RequireComponent guarantees exists.
        if(!rect)
        {
            rect = GetComponent<RectTransform>();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press that lands outside the rectangle starts nothing.
        if(RectTransformUtility.RectangleContainsScreenPoint(rect, eventData.position, eventData.pressEventCamera))
        {
            input.StartRecord();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(RectTransformUtility.RectangleContainsScreenPoint(rect, eventData.position, eventData.pressEventCamera))
        {
            input.StopRecord();
        }
        else
        {
            input.CancelRecord();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(input.recording)
        {
            input.Resuming();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(input.recording)
        {
            input.Canceling();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
