/*
 * Three corner points, read in a, b, c order by the collision tests.
 */
namespace physic;

public class Triangle
{
    public FEVector2D a;
    public FEVector2D b;
    public FEVector2D c;
}
