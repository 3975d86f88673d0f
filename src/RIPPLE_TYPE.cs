/// <summary>
/// Three ripple kinds with explicit values 0 to 2, RUBBER being default.
/// </summary>
public enum RIPPLE_TYPE
{
    RIPPLE_TYPE_RUBBER = 0,
    RIPPLE_TYPE_GEL = 1,
    RIPPLE_TYPE_WATER = 2,
}
