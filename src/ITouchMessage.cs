using UnityEngine.EventSystems;

/// <summary>
/// Receives every touch on a touch frame; OnStationary repeats while a press is held still.
/// </summary>
public interface ITouchMessage
{
    void OnPointerClick(PointerEventData eventData);
    void OnPointerDown(PointerEventData eventData);
    void OnPointerUp(PointerEventData eventData);
    void OnPointerExit(PointerEventData eventData);
    void OnBeginDrag(PointerEventData eventData);
    void OnDrag(PointerEventData eventData);
    void OnEndDrag(PointerEventData eventData);
    void OnStationary(PointerEventData eventData);
}
