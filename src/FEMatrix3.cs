/// <summary>
/// 3x3 matrix, mRC with R the row and C the column.
/// </summary>
public struct FEMatrix3
{
    public FEFixed m00, m01, m02;
    public FEFixed m10, m11, m12;
    public FEFixed m20, m21, m22;
}
