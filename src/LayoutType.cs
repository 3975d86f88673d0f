/// <summary>
/// None is 0; the rest number on from 1 in declared order, so inserting one renumbers those after
/// it.
/// </summary>
public enum LayoutType
{
    None = 0,
    Hori,
    Vert,
    Grid,
    CircleClockwise,
    HoriRight2Left,
    VertBottom2Top,
}
