/*
 * A box defined by a center and half-extents, using the project's fixed-point vectors. It supports
 * clamping a point onto the box, an inclusive containment test and ray tests against its four
 * edges. The edges are built on first use in order bottom, right, top, left, so that each step
 * walks counter-clockwise.
 */
namespace physic
{
    public struct AxisAlignedBox
    {
        internal FEVector2D center;
        internal FEVector2D halfExtent;
        System.Collections.Generic.List<Line> m_lines;
        bool m_init;
        public AxisAlignedBox(FEVector2D center, FEVector2D halfExtent)
		{
			this.center = center;
			this.halfExtent = halfExtent;
            m_lines = new System.Collections.Generic.List<Line>();
            m_init = false;
        }

		/// <summary>
		/// Clamps each axis separately. Example: center (0,0), half-extents (2,1) and position
		/// (5,-3) give (2,-1); a point inside is returned unchanged.
		/// </summary>
		public FEVector2D GetClosestPoint(FEVector2D position)
		{
			var local = position - center;
			local.x = FEFixed.Clamp(local.x, -halfExtent.x, halfExtent.x);
			local.y = FEFixed.Clamp(local.y, -halfExtent.y, halfExtent.y);
			return center + local;
		}

        public bool CollidingPoint(FEVector2D point)
		{
			var local = point - center;
			return local.x >= -halfExtent.x && local.x <= halfExtent.x && local.y >= -halfExtent.y && local.y <= halfExtent.y;
		}

        /// <summary>
        /// True when the origin is inside, or else when any edge passes Collision.CheckRayLine.
        /// </summary>
        public bool Ray(Ray ray)
        {
            if (CollidingPoint(ray.orign))
                return true;

            var lineP = lines;
            for (int i = 0; i < lineP.Count; ++i)
            {
                var line = lineP[i];
                if (Collision.CheckRayLine(ray, line))
                {
                    return true;
                }
            }
            return false;
        }

        public void Ray(Ray ray, out RayResult result)
        {
            var lineP = lines;
            for (int i = 0; i < lineP.Count; ++i)
            {
                var line = lineP[i];
                // Edges giving a negative determinant of (origin − start) against the edge
                // direction are skipped, so only edges with the origin on the other side are
                // tested.
                if (FEVector2D.Det(ray.orign - line.start, line.end - line.start) < 0)
                {
                    continue;
                }

                // Returns the first hit in edge order, which is not necessarily the nearest one.
                // With no hit, result is the default RayResult.
                result = Collision.Ray(ray, line);
                if (result.hit) return;
            }
            result = new RayResult();
        }

        System.Collections.Generic.List<Line> lines
        {
            get
            {
                // The list is filled once; m_init stops it from being rebuilt.
                if (!m_init && m_lines.Count == 0)
                {
                    m_init = true;
                    var left_bottom = new FEVector2D(center.x - halfExtent.x, center.y - halfExtent.y);
                    var right_bottom = new FEVector2D(center.x + halfExtent.x, center.y - halfExtent.y);
                    var right_top = new FEVector2D(center.x + halfExtent.x, center.y + halfExtent.y);
                    var left_top = new FEVector2D(center.x - halfExtent.x, center.y + halfExtent.y);
                    m_lines.Add(new Line(left_bottom, right_bottom));
                    m_lines.Add(new Line(right_bottom, right_top));
                    m_lines.Add(new Line(right_top, left_top));
                    m_lines.Add(new Line(left_top, left_bottom));
                }
                return m_lines;
            }
        }
    }
}
