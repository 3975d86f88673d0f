/// <summary>
/// Has the same Impluse and Smooth names as ClipState, but Dragging at 1 shifts their numbers.
/// </summary>
public enum GuiMovingState
{
    Normal = 0,
    Dragging = 1,
    Impluse = 2,
    Smooth = 3,
}
