/*
 * Holds a path as parallel lists of sampled positions, look vectors and up vectors, and answers
 * queries by linear interpolation between neighbouring samples. Each query spreads param across
 * Count - 1 segments, so 0 reaches the first sample and 1 the last. Count comes from position
 * alone, and look and up are expected to have the same length. Write and Read share one layout:
 * Id, Length and count, then all positions, all look vectors and all up vectors, each written as
 * three fixed values.
 */
using System;
using System.Collections.Generic;
using Util;

public class FECacheSpline : ISpline, ISerializable
{
    public List<FEVector3D> position;
    public List<FEVector3D> look;
    public List<FEVector3D> up;

    public int Id { get; set; }
    public FEFixed Length { get; set; }



    public int Count { get { return this.position.Count; } }

    public FEVector3D GetPositionOnSpline(FEFixed param)
    {
        if (Count <= 0) return FEVector3D.zero;

        // Worked example: Count 5 and param 0.3 give cur 1.2, so index 1 and a blend of 0.2 toward
        // sample 2. Param 1 gives index 4, which returns the last sample directly. A param above 1
        // indexes past the end, so callers keep it within 0..1.
        FEFixed cur = param * (Count - 1);
        int index = (int)cur;

        if (index + 1 < Count)
        {
            return FEVector3D.Lerp(this.position[index], this.position[index + 1], cur - index);
        }
        return this.position[index];
    }
    public FEVector3D GetTangentToSpline(FEFixed param)
    {
        // With a single sample there is no segment. Tangent, normal and orientation then fall back
        // to fixed defaults, while GetPositionOnSpline still returns that sample.
        if (Count <= 1) return FEVector3D.forward;

        FEFixed cur = param * (Count - 1);
        int index = (int)cur;

        if (index + 1 < Count)
        {
            return FEVector3D.Lerp(this.look[index], this.look[index + 1], cur - index);
        }
        return this.look[index];
    }

    public FEVector3D GetNormalToSpline(FEFixed param)
    {
        if (Count <= 1) return FEVector3D.up;

        FEFixed cur = param * (Count - 1);
        int index = (int)cur;

        if (index + 1 < Count)
        {
            return FEVector3D.Lerp(this.up[index], this.up[index + 1], cur - index);
        }
        return this.up[index];
    }

    public FEQuaternion GetOrientationOnSpline(FEFixed param)
    {
        if (Count <= 1) return FEQuaternion.identity;

        FEFixed cur = param * (Count - 1);
        int index = (int)cur;

        if (index + 1 < Count)
        {
            // Look and up are blended separately at the same fraction and only then combined into
            // a rotation.
            FEVector3D tangent = FEVector3D.Lerp(this.look[index], this.look[index + 1], cur - index);
            FEVector3D normal = FEVector3D.Lerp(this.up[index], this.up[index + 1], cur - index);
            return FEQuaternion.LookRotation(tangent, normal);
        }
        return FEQuaternion.LookRotation(this.look[index], this.up[index]);
    }


    public void Write(IStream os)
    {
        os.WriteInt32(this.Id);
        os.WriteFixed(this.Length);
        // The single count written here also governs the look and up loops, which is why the three
        // lists must match in length.
        os.WriteInt32(this.Count);
        for (int i = 0; i < Count; ++i)
        {
            FEVector3D p = this.position[i];
            os.WriteFixed(p.x);
            os.WriteFixed(p.y);
            os.WriteFixed(p.z);
        }

        for (int i = 0; i < Count; ++i)
        {
            FEVector3D p = this.look[i];
            os.WriteFixed(p.x);
            os.WriteFixed(p.y);
            os.WriteFixed(p.z);
        }

        for (int i = 0; i < Count; ++i)
        {
            FEVector3D p = this.up[i];
            os.WriteFixed(p.x);
            os.WriteFixed(p.y);
            os.WriteFixed(p.z);
        }
    }

    public void Read(IStream os)
    {
        this.Id = os.ReadInt32();
        this.Length = os.ReadFixed();
        int count = os.ReadInt32();
        // Read replaces all three lists rather than appending, so a spline can be reloaded from a
        // new stream.
        this.position = new List<FEVector3D>();
        this.look = new List<FEVector3D>();
        this.up = new List<FEVector3D>();

        for (int i = 0; i < count; ++i)
        {
            FEVector3D p = new FEVector3D();
            p.x = os.ReadFixed();
            p.y = os.ReadFixed();
            p.z = os.ReadFixed();
            this.position.Add(p);
        }
        for (int i = 0; i < count; ++i)
        {
            FEVector3D p = new FEVector3D();
            p.x = os.ReadFixed();
            p.y = os.ReadFixed();
            p.z = os.ReadFixed();
            this.look.Add(p);
        }
        for (int i = 0; i < count; ++i)
        {
            FEVector3D p = new FEVector3D();
            p.x = os.ReadFixed();
            p.y = os.ReadFixed();
            p.z = os.ReadFixed();
            this.up.Add(p);
        }
    }

}
