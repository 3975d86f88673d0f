/// <summary>
/// 4x4 affine matrix, mRC with R the row and C the column; the translation is column 3.
/// </summary>
public struct FEMatrix4
{
    public FEFixed m00, m01, m02, m03;
    public FEFixed m10, m11, m12, m13;
    public FEFixed m20, m21, m22, m23;
    public FEFixed m30, m31, m32, m33;

    /// <summary>
    /// Arguments come in row order, so the first four fill row 0.
    /// </summary>
    public FEMatrix4(FEFixed m00, FEFixed m01, FEFixed m02, FEFixed m03,
        FEFixed m10, FEFixed m11, FEFixed m12, FEFixed m13,
        FEFixed m20, FEFixed m21, FEFixed m22, FEFixed m23,
        FEFixed m30, FEFixed m31, FEFixed m32, FEFixed m33)
    {
        this.m00 = m00; this.m01 = m01; this.m02 = m02; this.m03 = m03;
        this.m10 = m10; this.m11 = m11; this.m12 = m12; this.m13 = m13;
        this.m20 = m20; this.m21 = m21; this.m22 = m22; this.m23 = m23;
        this.m30 = m30; this.m31 = m31; this.m32 = m32; this.m33 = m33;
    }

    /// <summary>
    /// Scale, then rotate, then translate.
    /// </summary>
    public void MakeTransform(FEVector3D position, FEVector3D scale, FEQuaternion orientation)
    {
        FEMatrix3 rot = orientation.ToRotationMatrix();
        // Each column of the rotation is multiplied by one scale axis, giving rotation times
        // scale, so a point is scaled first and then rotated; position fills column 3.
        m00 = rot.m00 * scale.x; m01 = rot.m01 * scale.y; m02 = rot.m02 * scale.z; m03 = position.x;
        m10 = rot.m10 * scale.x; m11 = rot.m11 * scale.y; m12 = rot.m12 * scale.z; m13 = position.y;
        m20 = rot.m20 * scale.x; m21 = rot.m21 * scale.y; m22 = rot.m22 * scale.z; m23 = position.z;
        // The fixed bottom row keeps the matrix affine.
        m30 = FEFixed.Zero; m31 = FEFixed.Zero; m32 = FEFixed.Zero; m33 = FEFixed.One;
    }

    /// <summary>
    /// Transforms v as a point.
    /// </summary>
    public static FEVector3D operator *(FEMatrix4 m, FEVector3D v)
    {
        // Treats v as having w = 1: column 3 is added and row 3 is ignored, with no divide. For
        // example, identity rotation, scale 2 and position (1,0,0) take (1,1,1) to (3,2,2).
        return new FEVector3D(
            m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03,
            m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13,
            m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23);
    }
}
