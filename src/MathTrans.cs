/*
 * Converts between Unity's float vectors, quaternions and matrices and the FE fixed-point types
 * through extension methods, casting each component one by one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class MathTrans
{
    public static FEVector2D V2(this Vector2 v2)
    {
        return new FEVector2D((FEFixed)v2.x, (FEFixed)v2.y);
    }
    /// <summary>
    /// Drops the z component, so a Vector3 of (1, 2, 3) becomes a 2D value of (1, 2).
    /// </summary>
    public static FEVector2D V2(this Vector3 v3)
    {
        return new FEVector2D((FEFixed)v3.x, (FEFixed)v3.y);
    }

    public static FEVector3D V3(this Vector2 v2)
	{
		// The missing z is filled with FEFixed.Zero.
		return new FEVector3D((FEFixed)v2.x, (FEFixed)v2.y, FEFixed.Zero);
	}
    public static FEVector3D V3(this Vector3 v3)
	{
		return new FEVector3D((FEFixed)v3.x, (FEFixed)v3.y, (FEFixed)v3.z);
    }

    public static Vector2 V2(this FEVector2D v2)
    {
        return new Vector2((float)v2.x, (float)v2.y);
    }
    public static Vector2 V2(this FEVector3D v3)
    {
        return new Vector2((float)v3.x, (float)v3.y);
    }

    public static Vector3 V3(this FEVector2D v2)
    {
        return new Vector3((float)v2.x, (float)v2.y, 0);
    }
    public static Vector3 V3(this FEVector3D v3)
    {
        return new Vector3((float)v3.x, (float)v3.y, (float)v3.z);
    }

    public static Quaternion QU(this FEQuaternion qf)
    {
        return new Quaternion((float)qf.x, (float)qf.y, (float)qf.z, (float)qf.w);
    }

    /// <summary>
    /// Arguments go in w, x, y, z order, unlike the x, y, z, w order of the Unity constructor used
    /// in QU.
    /// </summary>
    public static FEQuaternion QF(this Quaternion qu)
    {
        return new FEQuaternion((FEFixed)qu.w, (FEFixed)qu.x, (FEFixed)qu.y, (FEFixed)qu.z);
    }

    public static FEMatrix4 MF(this Matrix4x4 m)
    {
        // Copies all sixteen elements in mRC row-then-column order, with the same index order on
        // both sides.
        return new FEMatrix4((FEFixed)m.m00, (FEFixed)m.m01, (FEFixed)m.m02, (FEFixed)m.m03,
            (FEFixed)m.m10,(FEFixed)m.m11,(FEFixed)m.m12,(FEFixed)m.m13,
            (FEFixed)m.m20,(FEFixed)m.m21,(FEFixed)m.m22,(FEFixed)m.m23,
            (FEFixed)m.m30,(FEFixed)m.m31,(FEFixed)m.m32,(FEFixed)m.m33);
    }
}
