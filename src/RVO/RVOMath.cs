// Fixed-point port of the RVO2 (ORCA) algorithm: RVO2 Library, UNC Chapel Hill, Apache-2.0.

namespace RVO {
    internal static class RVOMath {
        /// <summary>
        /// About 0.001 (65 raw). RVO2's 0.00001 is below what 16.16 products and unit vectors
        /// resolve, so near-parallel tests use this coarser bound.
        /// </summary>
        internal static readonly FEFixed RVO_EPSILON = FEFixed.Th3;

        internal static FEFixed sqr(FEFixed a) {
            return a * a;
        }

        internal static FEFixed absSq(FEVector2D v) {
            return v.sqrMagnitude;
        }

        internal static FEFixed det(FEVector2D a, FEVector2D b) {
            return FEVector2D.Det(a, b);
        }

        /// <summary>
        /// Positive when c lies left of the line from a to b; equals twice the signed triangle area.
        /// </summary>
        internal static FEFixed leftOf(FEVector2D a, FEVector2D b, FEVector2D c) {
            return det(a - c, b - a);
        }

        /// <summary>
        /// Unit vector of v; a zero v stays zero. Short vectors are doubled first because their
        /// squared length would round to (almost) nothing in 16.16.
        /// </summary>
        internal static FEVector2D normalize(FEVector2D v) {
            if (v.IsZero) {
                return v;
            }
            while (FEFixed.Abs(v.x) < FEFixed.One && FEFixed.Abs(v.y) < FEFixed.One) {
                v = v * 2;
            }
            return v.normalized;
        }

        internal static FEFixed distSqPointLineSegment(FEVector2D a, FEVector2D b, FEVector2D c) {
            FEVector2D ab = b - a;
            FEFixed lengthSq = absSq(ab);
            if (lengthSq.IsZero) {
                return absSq(c - a);
            }
            FEFixed r = ((c - a) * ab) / lengthSq;

            if (r < 0) {
                return absSq(c - a);
            }
            if (r > 1) {
                return absSq(c - b);
            }
            return absSq(c - (a + r * ab));
        }
    }
}
