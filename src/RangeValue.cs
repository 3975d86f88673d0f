/// <summary>
/// Pairs a current amount with a maximum and writes them as text, so (3,10) gives "3/10" or "3-10";
/// nothing checks that current stays within max.
/// </summary>
public struct RangeValue
{
    public int current;
    public int max;

    public RangeValue(int cur, int max)
    {
        this.current = cur;
        this.max = max;
    }

    public string ToStyle1()
    {
        return new System.Text.StringBuilder().Append(current).Append('/').Append(max).ToString();
    }

    public string ToStyle2()
    {
        return new System.Text.StringBuilder().Append(current).Append('-').Append(max).ToString();
    }
}
