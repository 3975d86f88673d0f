/*
 * Answers overlap queries between pairs of 2D shapes (circles, axis-aligned and oriented boxes,
 * triangles, points and segments) and returns hit details for segment casts. Box and triangle
 * pairs are turned into corner arrays and share one separating-axis routine. Circle tests compare
 * squared distances, so no square root is taken, and circle-versus-edge cases reuse the
 * segment-against-circle test. Segment casts against a line solve a parametric intersection, while
 * casts against circles and boxes are handed to the shape's own Ray method. Every method is static
 * and keeps no state.
 */
namespace physic;

public static class Collision
{
    /// <summary>
    /// Squared distance is compared strictly with the squared radius sum, so touching circles do
    /// not collide: radii 1 and 2 with centres 3 apart give 9 &lt; 9, which is false.
    /// </summary>
    public static bool CheckCircleAndCircle(Circle a, Circle b) {
        var sqrt = a.radius + b.radius;
        return (a.center - b.center).sqrMagnitude < sqrt * sqrt;
    }

    public static bool CheckCircleAndAxisAlignedBox(Circle circle, AxisAlignedBox box) {
        // A centre inside the box is settled here, before any closest point is needed.
        if (box.CollidingPoint(circle.center))
        {
            return true;
        }

        FEVector2D closest = box.GetClosestPoint(circle.center);
        return (circle.center - closest).sqrMagnitude < circle.radius * circle.radius;
    }

    public static bool CheckCircleAndOrientedBox(Circle circle, OrientedBox box) {
        // Containment must be tested first because GetClosestPoint returns the box centre for an
        // inside point, and the distance test below would then measure to the centre.
        if (box.CollidingPoint(circle.center))
        {
            return true;
        }

        FEVector2D closest = box.GetClosestPoint(circle.center);
        return (circle.center - closest).sqrMagnitude < circle.radius * circle.radius;
    }

    public static bool CheckCircleAndTriangle(Circle circle, Triangle triangle) {
        // Overlap holds when the centre is inside the triangle or any edge, taken as a segment,
        // reaches the circle; a circle that wholly contains the triangle is caught by the edge
        // tests because their endpoints lie inside it.
        return CheckTriangleAndPoint(triangle, circle.center) ||
               CheckRayCircle(new Ray(triangle.a, triangle.b), circle) ||
               CheckRayCircle(new Ray(triangle.b, triangle.c), circle) ||
               CheckRayCircle(new Ray(triangle.c, triangle.a), circle);
    }

    public static bool CheckCircleAndPoint(Circle circle, FEVector2D point) {
        // Strict comparison, so a point exactly on the rim is outside.
        return (circle.center - point).sqrMagnitude < circle.radius * circle.radius;
    }

    public static bool CheckAxisAlignedBoxAndAxisAlignedBox(AxisAlignedBox a, AxisAlignedBox b) {
        // Per axis, the boxes overlap when the centre gap is at most the sum of half extents;
        // centres 3 apart in x with half widths 1 and 2 just touch and count as colliding.
        FEVector2D distance = a.center - b.center;
        distance.x = FEFixed.Abs(distance.x);
        distance.y = FEFixed.Abs(distance.y);
        FEVector2D halfExtent = a.halfExtent + b.halfExtent;
        return distance.x <= halfExtent.x && distance.y <= halfExtent.y;
    }

    public static bool CheckAxisAlignedBoxAndOrientedBox(AxisAlignedBox aabb, OrientedBox obb) {
        // The axis-aligned box is given direction right so it can share the separating-axis test
        // with the oriented box.
        return CheckCornersAndCorners(Corners(aabb.center, aabb.halfExtent, FEVector2D.right), Corners(obb.center, obb.halfExtent, obb.dir));
    }
    
    public static bool CheckAxisAlignedBoxAndTriangle(AxisAlignedBox box, Triangle triangle) {
        return CheckCornersAndCorners(Corners(box.center, box.halfExtent, FEVector2D.right), new[] { triangle.a, triangle.b, triangle.c });
    }

    public static bool CheckAxisAlignedBoxAndPoint(AxisAlignedBox box, FEVector2D point) {
        return box.CollidingPoint(point);
    }

    public static bool CheckOrientedBoxAndOrientedBox(OrientedBox a, OrientedBox b) {
        return CheckCornersAndCorners(Corners(a.center, a.halfExtent, a.dir), Corners(b.center, b.halfExtent, b.dir));
    }

    public static bool CheckOrientedBoxAndTriangle(OrientedBox box, Triangle triangle) {
        return CheckCornersAndCorners(Corners(box.center, box.halfExtent, box.dir), new[] { triangle.a, triangle.b, triangle.c });
    }
    
    public static bool CheckOrientedBoxAndPoint(OrientedBox box, FEVector2D point) {
        return box.CollidingPoint(point);
    }
    
    public static bool CheckTriangleAndTriangle(Triangle a, Triangle b) {
        return CheckCornersAndCorners(new[] { a.a, a.b, a.c }, new[] { b.a, b.b, b.c });
    }

    /// <summary>
    /// Separating-axis test of two convex outlines given by their corners in order: they overlap
    /// unless their projections on some edge normal of either one lie apart. Closed bounds, so
    /// outlines that only touch count as overlapping.
    /// </summary>
    private static bool CheckCornersAndCorners(FEVector2D[] a, FEVector2D[] b) {
        // Visits every edge of a, then every edge of b; with four corners in a and three in b, i =
        // 5 picks b's edge from b[1] to b[2].
        for (int i = 0; i < a.Length + b.Length; i++)
        {
            FEVector2D[] edges = i < a.Length ? a : b;
            int k = i < a.Length ? i : i - a.Length;
            // The edge normal is not normalized; scaling an axis scales both projections alike, so
            // the comparison is unaffected, and its sign does not matter because both min and max
            // are taken.
            FEVector2D axis = (edges[(k + 1) % edges.Length] - edges[k]).RotateACW90();
            FEFixed minA = FEFixed.MaxValue, maxA = FEFixed.MinValue, minB = FEFixed.MaxValue, maxB = FEFixed.MinValue;
            foreach (var p in a)
            {
                var d = axis.Dot(p);
                if (d < minA) minA = d;
                if (d > maxA) maxA = d;
            }
            foreach (var p in b)
            {
                var d = axis.Dot(p);
                if (d < minB) minB = d;
                if (d > maxB) maxB = d;
            }
            // Strict comparison: projections meeting at a single value are not treated as
            // separated.
            if (maxA < minB || maxB < minA)
            {
                return false;
            }
        }

        return true;
    }

    // The four corners of a box turned by dir, in the order OrientedBox builds its edges.
    private static FEVector2D[] Corners(FEVector2D center, FEVector2D halfExtent, FEVector2D dir) {
        // dir is scaled by the half extents directly, so it must have unit length for the corners
        // to sit at the box's true size.
        FEVector2D x = dir * halfExtent.x;
        FEVector2D y = dir.RotateACW90() * halfExtent.y;
        return new[] { center - x - y, center + x - y, center + x + y, center - x + y };
    }

    public static bool CheckTriangleAndPoint(Triangle triangle, FEVector2D point) {
        FEVector2D d;
        FEVector2D v;
        FEFixed[] dets = new FEFixed[3];
        bool[] aboutZero = new bool[3];
        // Each cross product tells on which side of an edge the point lies; the point is inside
        // when all non-negligible signs agree, which works for either winding.
        d = triangle.b - triangle.a;
        v = point - triangle.a;
        dets[0] = d.Cross(v);
        // Values within Th3 of zero mean the point lies on that edge's line; they are left out of
        // the sign comparison, so edge points count as inside.
        aboutZero[0] = FEFixed.Approximately(dets[0], FEFixed.Zero, FEFixed.Th3);
        d = triangle.c - triangle.b;
        v = point - triangle.b;
        dets[1] = d.Cross(v);
        aboutZero[1] = FEFixed.Approximately(dets[1], FEFixed.Zero, FEFixed.Th3);
        // Rejects as soon as the first two edges disagree, before the third cross product is
        // computed.
        if (!aboutZero[0] && !aboutZero[1] && FEFixed.Sign(dets[0]) != FEFixed.Sign(dets[1]))
        {
            return false;
        }
        
        d = triangle.a - triangle.c;
        v = point - triangle.c;
        dets[2] = d.Cross(v);
        aboutZero[2] = FEFixed.Approximately(dets[2], FEFixed.Zero, FEFixed.Th3);
        if ((!aboutZero[0] && !aboutZero[2] && FEFixed.Sign(dets[0]) != FEFixed.Sign(dets[2])) ||
            (!aboutZero[1] && !aboutZero[2] && FEFixed.Sign(dets[1]) != FEFixed.Sign(dets[2])))
        {
            return false;
        }

        return true;
    }
    
    public static bool CheckRayCircle(Ray ray, Circle circle)
    {
        var center = ray.orign - circle.center;
        var sqrRadius = circle.radius * circle.radius;
        // Either endpoint within the circle is a hit; the origin test is closed and the end test
        // strict.
        if (center.sqrMagnitude <= sqrRadius || (ray.end - circle.center).sqrMagnitude <  sqrRadius)
        {
            return true;
        }
        else
        {
            // Solves |orign − circle.center + s·dir|² = r² for s, where s from 0 to 1 spans orign
            // to end. Example: orign (−2,0), end (2,0) and a unit circle at the origin give a =
            // 16, b = −16, c = 3, delta = 64 and s = (16 − 8)/32 = 0.25, the point (−1,0).
            var dir = ray.end - ray.orign;
            var b = 2 * dir.Dot(center);
            var a = dir.Dot(dir);
            var c = center.Dot(center) - circle.radius * circle.radius;
            var delta = b * b - 4 * a * c;
            // A negative discriminant means the segment's supporting line misses the circle.
            if (delta < 0) return false;
            var deltaSqrt = delta.Sqrt();
            var solution = (-b - deltaSqrt) / (2 * a);
            // The nearer root is used unless it lies behind orign, in which case the farther one
            // is taken; Range01 then decides on it.
            if (solution < FEFixed.Zero) solution = (-b + deltaSqrt) / (2 * a);
            return solution.Range01();
        }
    }

    public static bool CheckRayAxisAlignedBox(Ray line, AxisAlignedBox box) {
        return box.Ray(line);
    }

    public static bool CheckRayOrientedBox(Ray line, OrientedBox box) {
        return box.CollidingRay(line);
    }
    
    public static bool CheckRayTriangle(Ray ray, Triangle triangle) {
        // A segment with an endpoint inside the triangle hits even when it crosses no edge.
        if (CheckTriangleAndPoint(triangle, ray.orign)) return true;
        if (CheckTriangleAndPoint(triangle, ray.end)) return true;
        Line line = new Line(triangle.a, triangle.b);
        if (CheckRayLine(ray, line)) return true;
        line = new Line(triangle.b, triangle.c);
        if (CheckRayLine(ray, line)) return true;
        line = new Line(triangle.c, triangle.a);
        if (CheckRayLine(ray, line)) return true;

        return false;
    }
    
    public static bool CheckRayLine(Ray a, Line b) {
        
        // v1 to v4 run from each end of segment a to each end of b; the negated forms run the
        // other way.
        FEVector2D v1 = b.start - a.orign;
        FEVector2D v2 = b.end - a.orign;
        FEVector2D v3 = b.start - a.end;
        FEVector2D v4 = b.end - a.end;
        FEVector2D v1n = -v1;
        FEVector2D v2n = -v2;
        FEVector2D v3n = -v3;
        FEVector2D v4n = -v4;
        
        // The first product checks that a's two ends lie on opposite sides of b's line, or on it;
        // the second does the same for b's ends against a's line. Both holding means the segments
        // cross or touch, and the Epsilon bound lets near-zero products pass.
        if (FEVector2D.Det(v1, v2) * FEVector2D.Det(v3, v4) <= FEFixed.Epsilon &&
            FEVector2D.Det(v1n, v3n) * FEVector2D.Det(v2n, v4n) <= FEFixed.Epsilon)
        {
            return true;
        } 
        return false;
    }
    
    public static bool CheckLineAndLine(Line a, Line b) {
        // Reuses the segment test by turning line a into a Ray between the same points.
        return CheckRayLine(new Ray(a.start, a.end), b);
    }
    
    public static RayResult Ray(Ray ray, Line line)
    {
        var dir = ray.end - ray.orign;
        var lineDir = line.end - line.start;

        var det = FEVector2D.Det(dir, lineDir);
        // A near-zero det would blow up the divisions below, so such pairs return an empty result.
        if (det.AboutZero())
        {
            return new RayResult();//平行
        }
        
        var lineStart2OriStartDir = ray.orign - line.start;
        var t = FEVector2D.Det(lineStart2OriStartDir, lineDir);
        // aT is the fraction along the ray and aU the fraction along the line at the crossing.
        // Example, with Det as the 2D cross product: ray (0,0)→(2,0) and line (1,−1)→(1,1) give
        // det = 4, t = −2, aT = 0.5, u = 2 and aU = 0.5, so the hit point is (1,0).
        var aT = -t / det;
        var u = FEVector2D.Det(dir, lineStart2OriStartDir);
        var aU = u / det;
        if (aT >= 0 && aT <= 1 && aU >= 0 && aU <= 1)
        {
            // The normal is lineDir turned by Rotate(90), so the side it faces follows the line's
            // start-to-end order.
            var normal = lineDir.normalized.Rotate(90);
            var ip = ray.orign + aT * (ray.end - ray.orign);
            return new RayResult() {hit = true, normal = normal, point = ip, t = aT};
        }
        
        return new RayResult();
    }

    public static RayResult Ray(Line line1, Line line2)
    {
        var dir = line1.end - line1.start;
        var lineDir = line2.end - line2.start;

        // Same parametric solve as Ray(Ray, Line), but over the infinite lines: any pair whose det
        // is not about zero reports hit, and t may fall outside 0..1.
        var det = FEVector2D.Det(dir, lineDir);
        if (det.AboutZero())
        {
            return new RayResult();//平行
        }
        
        var lineStart2OriStartDir = line1.start - line2.start;
        var t = FEVector2D.Det(lineStart2OriStartDir, lineDir);
        var aT = -t / det;
        var u = FEVector2D.Det(dir, lineStart2OriStartDir);
        var aU = u / det;
        var ip = FEVector2D.Lerp(line1.start, line1.end, aT);
        return new RayResult() {hit = true, point = ip, t = aT};
    }

    public static RayResult Ray(Ray ray, Circle circle)
    {
        // Circle, AxisAlignedBox and OrientedBox casts are delegated to each shape's Ray method,
        // which fills result.
        circle.Ray(ray, out var result);
        return result;
    }
    
    public static RayResult Ray(Ray ray, AxisAlignedBox box) {
        box.Ray(ray, out var result);
        return result;
    }
    
    public static RayResult Ray(Ray ray, OrientedBox box) {
        box.Ray(ray, out var result);
        return result;
    }
}
