/// <summary>
/// Three clip states numbered 0 to 2, Normal being the default.
/// </summary>
public enum ClipState
{
    Normal = 0,
    Impluse = 1,
    Smooth = 2,
}
