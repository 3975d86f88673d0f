/*
 * Polygon given as an ordered point list, with a segment cast over its edges, a circle overlap
 * test and a point containment test.
 */
using System.Collections.Generic;

namespace physic;

public struct Polygon {
    public List<FEVector2D> points;

    public Polygon(List<FEVector2D> points) {
        this.points = points;
    }

    public void Ray(Ray ray, out RayResult result) {
        Line line = new Line();
        for (var i = 0; i < points.Count; i++)
        {
            // Edge i runs from the previous point to points[i]; for i = 0 the index wraps to the
            // last point.
            line.start = points[(i - 1 + points.Count) % points.Count];
            line.end = points[i];
            FEFixed sinA = FEVector2D.Det(ray.orign - line.start, line.end - line.start);
            if (sinA < 0)
            {
                continue;
            }
            result = Collision.Ray(ray, line);
            if (result.hit)
            {
                return;
            }
        }

        result = new RayResult();
    }

    public bool CollidingCircle(Circle circle) {
        if (CollidingPoint(circle.center)) return true;
        
        for (var i = 0; i < points.Count; i++)
        {
            // Each edge is tested as a segment; together with the centre test this catches circles
            // that only touch the boundary.
            Ray ray = new Ray(points[i], points[(i + 1) % points.Count]);
            if (Collision.CheckRayCircle(ray, circle)) return true;
        }

        return false;
    }

    /// <summary>
    /// Binary search over the fan of triangles around points[0]. It requires a convex polygon with
    /// at least three points, wound counter-clockwise. Runtime is O(log n).
    /// </summary>
    public bool CollidingPoint(FEVector2D point) {
        //大于2个点
        int l = 1, r = points.Count - 1;
        var v = point - points[0];
        // Points outside the wedge between points[1] and the last point are rejected; the strict
        // test at r also keeps l below the last index, so points[l + 1] is valid. Square
        // (0,0),(2,0),(2,2),(0,2) with point (1,1): the search ends at l = 2 and
        // Det((−2,0),(−1,−1)) = 2 > 0, so the point is inside.
        if (FEVector2D.Det(points[l] - points[0], v) <= 0 || FEVector2D.Det(points[r] - points[0], v) >= 0)return false;
        while (l < r)
        {
            // Taking the upper midpoint makes l = mid always move, and the loop finds the last fan
            // vertex with non-negative Det.
            int mid = (l + r + 1) >> 1;
            if (FEVector2D.Det(points[mid] - points[0], v) >= 0)
                l = mid;
            else
                r = mid-1;
        }

        return FEVector2D.Det(points[l+1] - points[l], point - points[l]) > 0;
    }
}
