/*
 * Represents a rectangle rotated by a unit direction, tests points and segments against it and
 * casts segments onto its edges. Points are mapped into the box's local frame with the stored
 * reverse rotation, where plain half-extent bounds apply. Segment tests use an edge list that the
 * lines property rebuilds whenever centre or half extent change.
 */
using System.Collections.Generic;

namespace physic;

public struct OrientedBox {
    public FEVector2D center;
    public FEVector2D halfExtent;
    /// <summary>
    /// Unit direction of the box's local x axis; both constructors build or normalize it.
    /// </summary>
    public FEVector2D dir;

    private List<Line> m_lines;
    
    /// <summary>
    /// dir with y negated; rotating by it takes world offsets into the box frame.
    /// </summary>
    private FEVector2D m_reverseRot;
    
    private bool m_init;

    private FEVector2D m_linesCenter;

    private FEVector2D m_linesHalfExtent;

    public OrientedBox(FEVector2D center, FEVector2D halfExtent, FEFixed rotate) {
        dir = new FEVector2D(FEFixed.Cos(rotate), FEFixed.Sin(rotate));
        this.center = center;
        this.halfExtent = halfExtent;
        m_lines = new List<Line>();
        m_reverseRot = new FEVector2D(dir.x, -dir.y);
        m_init = false;
    }

    public OrientedBox(FEVector2D orign, FEVector2D dir, FEFixed length, FEFixed width) {
        this.dir = dir.normalized;
        // orign is one end of the long axis: orign (0,0), dir (2,0), length 4 and width 2 give dir
        // (1,0), center (2,0) and halfExtent (2,1).
        center = orign + this.dir * length / 2;
        halfExtent = new FEVector2D(length, width) / 2;
        m_lines = new List<Line>();
        m_reverseRot = new FEVector2D(this.dir.x, -this.dir.y);
        m_init = false;
    }

    public bool CollidingPoint(FEVector2D point) {
        FEVector2D diff = point - center;
        FEVector2D rotated = diff.RotateS(m_reverseRot);
        // Closed bounds, so points on an edge count as inside.
        return rotated.x >= -halfExtent.x && rotated.x <= halfExtent.x && rotated.y >= -halfExtent.y && rotated.y <= halfExtent.y;
    }

    public FEVector2D GetClosestPoint(FEVector2D position) {
        FEVector2D closest = m_reverseRot.RotateS(position - center);
        FEVector2D closest2 = closest;
        closest.x = FEFixed.Clamp(closest.x, -halfExtent.x, halfExtent.x);
        closest.y = FEFixed.Clamp(closest.y, -halfExtent.y, halfExtent.y);
 
        // Unchanged coordinates mean the point was inside; the centre is returned in that case, so
        // callers test containment first.
        if (closest2 == closest)
        {
            return center;
        }
 
        // 结果需要从盒的局部坐标重新转换为世界坐标。
        return dir.RotateS(closest) + center;
    }

    public bool CollidingRay(Ray ray) {
        FEVector2D orign = (ray.orign - center).RotateS(m_reverseRot);
        // A segment that starts inside the box hits without crossing an edge.
        if (orign.x >= -halfExtent.x && orign.x <= halfExtent.x && orign.y >= -halfExtent.y && orign.y <= halfExtent.y)
        {
            return true;
        }
        
        for (int i = 0; i < lines.Count; i++) {
            Line line = lines[i];
            if (Collision.CheckRayLine(ray, line)) {
                return true;
            }
        }

        return false;
    }


    public void Ray(Ray ray, out RayResult result) {
        for (int i = 0; i < lines.Count; i++)
        {
            var line = lines[i];
            // Edges whose Det with the origin is negative are skipped; the first remaining edge
            // the segment crosses, in edge order, gives the result.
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

    /// <summary>
    /// The edge list is built lazily, and again once center or halfExtent has changed. Copies
    /// share m_lines but carry their own m_init flag.
    /// </summary>
    private List<Line> lines {
        get {
            if (!m_init || m_linesCenter != center || m_linesHalfExtent != halfExtent)
            {
                m_init = true;
                m_linesCenter = center;
                m_linesHalfExtent = halfExtent;

                // The corners go around the box in local order (−x,−y), (x,−y), (x,y), (−x,y), and
                // each edge joins consecutive corners, closing back to p1.
                var p1 = center + dir.RotateS(new FEVector2D(-halfExtent.x, -halfExtent.y));
                var p2 = center + dir.RotateS(new FEVector2D(halfExtent.x, -halfExtent.y));
                var p3 = center + dir.RotateS(new FEVector2D(halfExtent.x, halfExtent.y));
                var p4 = center + dir.RotateS(new FEVector2D(-halfExtent.x, halfExtent.y));
                
                m_lines.Clear();
                m_lines.Add(new Line(p1, p2));
                m_lines.Add(new Line(p2, p3));
                m_lines.Add(new Line(p3, p4));
                m_lines.Add(new Line(p4, p1));
            }

            return m_lines;
        }
    }
}
