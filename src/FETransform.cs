/*
 * Keeps a local rotation, position and scale, plus an optional parent. World values are worked out
 * on each read by going up the parent chain. World setters turn the value given into parent space
 * and store it as the local value. Each local setter fires onChanged with the part that changed,
 * and only when the stored value really differs. Direction, look-at, rotate and translate helpers
 * all end by writing through these setters, so they fire the same events.
 */
using System.Text;
using Util;

public class FETransform
{
    public Param1Actions<TransformType> onChanged = new Param1Actions<TransformType>();

    private FEQuaternion m_localRotation = FEQuaternion.identity;
    private FEVector3D m_localPosition = FEVector3D.zero;
    private FEVector3D m_localScale = FEVector3D.one;

    /// <summary>
    /// Null means a root transform, where the world values equal the local ones.
    /// </summary>
    private FETransform m_parent = null;

    public FEVector3D forward
    {
        get { return this.rotation * FEVector3D.forward; }
        set { this.rotation = FEQuaternion.LookRotation(value, FEVector3D.up); }
    }

    public FEVector3D right
    {
        get { return this.rotation * FEVector3D.right; }
    }

    public FEVector3D up
    {
        get { return this.rotation * FEVector3D.up; }
    }

    public FEVector3D TransformDirection(FEVector3D dir)
    {
        return rotation * dir;
    }

    public FETransform parent
    {
        get { return m_parent; }
        set
        {
            // Only the reference is swapped and the local values stay as they are, so the world
            // pose now follows from the new parent.
            if (!ReferenceEquals(m_parent, value))
            {
                m_parent = value;
                onChanged.Fire(TransformType.Parent);
            }
        }
    }

    public FEVector3D localPosition
    {
        get { return m_localPosition; }
        set
        {
            if (this.m_localPosition != value)
            {
                this.m_localPosition = value;
                onChanged.Fire(TransformType.Position);
            }
        }
    }

    public FEQuaternion localRotation
    {
        get { return m_localRotation; }
        set
        {
            // The value is normalized before the comparison, so the same rotation given at a
            // different length fires no change.
            FEQuaternion r = value.normalize;
            if (this.m_localRotation != r)
            {
                m_localRotation = r;
                onChanged.Fire(TransformType.Rotation);
            }
        }
    }

    public FEVector3D localScale
    {
        get { return m_localScale; }
        set
        {
            if (this.m_localScale != value)
            {
                this.m_localScale = value;
                onChanged.Fire(TransformType.Scale);
            }
        }
    }

    public FEQuaternion rotation
    {
        get
        {
            // The world rotation is built from the parents on every read and nothing is cached, so
            // a change to a parent shows up here at once.
            return (m_parent != null) ? (m_parent.rotation * m_localRotation) : m_localRotation;
        }
        set
        {
            this.localRotation = (m_parent != null) ? (m_parent.rotation.Inverse() * value.normalize) : value.normalize;
        }
    }

    public FEVector3D position
    {
        get
        {
            // Example: a parent at (10,0,0) with scale (2,2,2) and no rotation, and a local
            // position of (1,0,0), gives the world position (10,0,0) + (2,0,0) = (12,0,0).
            return (m_parent != null) ? (m_parent.position + m_parent.rotation * (m_parent.scale * m_localPosition)) : m_localPosition;
        }
        set
        {
            // This undoes the getter step by step: subtract the parent position, undo its
            // rotation, then divide by its scale, so (12,0,0) under that parent becomes (1,0,0)
            // again.
            this.localPosition = (m_parent != null) ? (m_parent.rotation.Inverse() * (value - m_parent.position) / m_parent.scale) : value;
        }
    }

    public FEVector3D scale
    {
        get { return parent != null ? parent.scale * localScale : localScale; }
        set { localScale = this.m_parent != null ? (value / this.m_parent.scale) : value; }
    }

    public FEVector3D LocalToWorld(FEVector3D local)
    {
        return position + rotation * (scale * local);
    }

    public FEVector3D WorldToLocal(FEVector3D world)
    {
        return rotation.Inverse() * (world - position) / scale;
    }

    public void Rotate(FEVector3D axis, FEFixed angle, TransformSpace relativeTo)
    {
        FEQuaternion q = FEQuaternion.FromAngleAxis(axis, angle);
        this.Rotate(q, relativeTo);
    }

    public void Rotate(FEQuaternion q, TransformSpace relativeTo)
    {
        switch (relativeTo)
        {
            case TransformSpace.World:
                {
                    FEQuaternion rotA = rotation;
                    // The world-space turn q is conjugated by the current world rotation rotA and
                    // then appended to the local rotation.
                    localRotation = localRotation * rotA.Inverse() * q.normalize * rotA;
                    break;
                }

            case TransformSpace.Local:
                localRotation *= q.normalize;
                break;
        }
    }

    private void SetDirection(FEVector3D vec, int xyz)
    {
        // A zero vector gives no direction, so the rotation is left as it is; xyz values 1, 2 and
        // 3 turn the right, up or forward axis toward vec, and any other value does nothing.
        if (vec.IsZero)
            return;
        switch (xyz)
        {
            case 1: rotation = FEVector3D.right.GetRotationTo(vec, FEVector3D.up); break;
            case 2: rotation = FEVector3D.up.GetRotationTo(vec, FEVector3D.forward); break;
            case 3: rotation = FEVector3D.forward.GetRotationTo(vec, FEVector3D.right); break;
        }
    }

    public void LookAt(FEVector3D targetPoint)
    {
        this.LookAt(targetPoint, FEVector3D.up);
    }

    public void LookAt(FEVector3D targetPoint, FEVector3D up)
    {
        this.rotation = FEQuaternion.LookRotation(targetPoint - position, up);
    }

    public void Translate(FEVector3D d, TransformSpace relativeTo)
    {
        switch (relativeTo)
        {
            case TransformSpace.Local:
                // Here d is turned only by this transform's own local rotation, not by the
                // parent's rotation.
                localPosition += localRotation * d;
                break;
            case TransformSpace.World:
                // The world offset is moved into parent space by undoing the parent's rotation and
                // scale before it is added to the local position.
                this.localPosition = this.parent != null ? (this.m_localPosition + (this.parent.rotation.Inverse() * d / this.parent.scale)) : (this.m_localPosition + d);
                break;
        }
    }

    public FEVector3D TransformPoint(FEVector3D d)
    {
        FEMatrix4 mat = new FEMatrix4();
        // The matrix is built again from the world position, scale and rotation on every call.
        mat.MakeTransform(this.position, this.scale, this.rotation);
        return mat * d;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        // The three values are joined with no separator between them.
        builder.Append(position.ToString()).Append(rotation.ToString()).Append(scale.ToString());
        return builder.ToString();
    }
}
