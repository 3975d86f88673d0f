/*
 * Directed segment stored as origin, unit direction and length, with end derived from them.
 */
namespace physic;

public struct Ray
{
    public FEVector2D orign;
    public FEVector2D dir;
    public FEFixed length;

    public FEVector2D end
    {
        get { return orign + dir * length; }
    }

    public Ray(FEVector2D start, FEVector2D dir, FEFixed length)
    {
        this.orign = start;
        this.dir = dir;
        this.length = length;
    }

    public Ray(FEVector2D start, FEVector2D end)
    {
        var diff = end - start;
        this.orign = start;
        this.length = diff.magnitude;
        // dir gets unit length by dividing the difference by its magnitude.
        dir = diff / length;
    }
}
