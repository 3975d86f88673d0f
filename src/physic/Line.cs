/*
 * A segment between two points, whose midpoint and squared length are computed again on each
 * access.
 */
namespace physic
{
	public struct Line
	{
		public FEVector2D start, end;
        public FEVector2D center { get { return (start + end) / 2; } }
		public FEFixed sqrMagnitude { get { return (end - start).sqrMagnitude; } }
		public	Line(FEVector2D start, FEVector2D end)
		{
			this.start = start;
			this.end = end;
		}
    }
}
