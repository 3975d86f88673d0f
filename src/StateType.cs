/// <summary>
/// State values sit in the high 16 bits, e.g. Main is 3 &lt;&lt; 16 = 196608.
/// </summary>
public enum StateType
{
    Unknown = 0,
    Login = 1 << 16,
    Cg = 2 << 16,
    Main = 3 << 16,
}
