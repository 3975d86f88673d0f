// Fixed-point port of the RVO2 (ORCA) algorithm: RVO2 Library, UNC Chapel Hill, Apache-2.0.

namespace RVO {
    /// <summary>
    /// One vertex of an obstacle ring; its edge runs from point_ to next_.point_.
    /// </summary>
    internal class Obstacle {
        internal int id_;
        internal FEVector2D point_;
        internal FEVector2D direction_;
        internal Obstacle previous_;
        internal Obstacle next_;
        internal bool convex_;

        internal Obstacle(int uId) {
            this.id_ = uId;
        }
    }
}
