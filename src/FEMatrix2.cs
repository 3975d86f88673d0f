/// <summary>
/// A 2x2 matrix of FEFixed values named m&lt;row&gt;&lt;column&gt;; multiplying a FEVector2D treats
/// it as a column: x' = m00*x + m01*y, y' = m10*x + m11*y.
/// </summary>
public struct FEMatrix2
{
    public FEFixed m00;
    public FEFixed m01;
    public FEFixed m10;
    public FEFixed m11;

    public FEMatrix2(FEFixed m00, FEFixed m01, FEFixed m10, FEFixed m11)
    {
        this.m00 = m00;
        this.m01 = m01;
        this.m10 = m10;
        this.m11 = m11;
    }

    public static FEVector2D operator *(FEMatrix2 m, FEVector2D v)
    {
        return new FEVector2D(m.m00 * v.x + m.m01 * v.y, m.m10 * v.x + m.m11 * v.y);
    }
}
