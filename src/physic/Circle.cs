/*
 * A fixed-point circle with a point test and ray tests. Both ray tests solve the quadratic in t
 * along dir = end − origin, in which a is the linear term 2·dir·L, b is dir·dir and c is |L|² −
 * r². They take the nearer root, fall back to the farther one when the nearer lies behind the
 * origin, and accept t when Range01 does.
 */
namespace physic
{
    public struct Circle
	{
		public FEVector2D center;
		public FEFixed radius;
		public Circle(FEVector2D center, FEFixed radius)
		{
			this.center = center;
			this.radius = radius;
		}

        public bool CollidingPoint(FEVector2D point)
	    {
		    return (point - center).sqrMagnitude <= radius * radius;
        }

        public bool Ray(Ray ray)
        {
            if (CollidingPoint(ray.orign)) return true;
            // A degenerate ray cannot reach the circle from outside.
            if (ray.length.AboutZero()) return false;

            var dir = ray.end - ray.orign;

            var L = ray.orign - center;
            var a = (FEFixed)2 * dir.Dot(L);
            var b = dir.Dot(dir);
            var c = L.Dot(L) - radius * radius;

            var delta = a * a - (FEFixed)4 * b * c;
            if (delta < 0) return false;
            var sqrtDelta = delta.Sqrt();
            var t1 = (-a - sqrtDelta) / ((FEFixed)2 * b);
            // Example: center (0,0), radius 1, ray from (-3,0) to (3,0). Then a = -36, b = 36, c =
            // 8, delta = 144, and t1 = (36 - 12) / 72 = 1/3.
            if (t1 < FEFixed.Zero) t1 = (-a + sqrtDelta) / ((FEFixed)2 * b);

            return t1.Range01();
        }

        /// <summary>
        /// Unlike the bool overload, this one has no inside check; from inside, the nearer root is
        /// negative, so the exit point is used.
        /// </summary>
        public void Ray(Ray ray, out RayResult result)
        {
            result = new RayResult();
            if (ray.length.AboutZero()) return;

            var dir = ray.end - ray.orign;

            var L = ray.orign - center;
            var a = (FEFixed)2 * dir.Dot(L);
            var b = dir.Dot(dir);
            var c = L.Dot(L) - radius * radius;

            var delta = a * a - (FEFixed)4 * b * c;
            if (delta < 0) return;
            var sqrtDelta = delta.Sqrt();
            var t1 = (-a - sqrtDelta) / ((FEFixed)2 * b);
            if (t1 < FEFixed.Zero) t1 = (-a + sqrtDelta) / ((FEFixed)2 * b);

            if(t1.Range01())
            {
                result.hit = true;
                result.t = t1;
                // For the example above, point is (-1,0) and the normal is (-1,0).
                result.point = ray.orign + dir * t1;
                result.normal = (result.point - center).normalized;
            }
        }
    }
}
