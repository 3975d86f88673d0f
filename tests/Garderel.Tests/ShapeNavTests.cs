using System;
using System.Collections.Generic;
using System.IO;
using Nav;
using physic;
using steering;
using Util;
using Xunit;

namespace Garderel.Tests
{
    public class ShapeNavTests
    {
        public ShapeNavTests()
        {
            Boot.Init();
        }

        static FEFixed F(double v) { return (FEFixed)(float)v; }

        static FEVector2D P(double x, double y) { return new FEVector2D(F(x), F(y)); }

        static void Near(double expected, FEFixed actual, double tol)
        {
            Assert.True(Math.Abs(expected - (float)actual) <= tol, "expected " + expected + " got " + actual);
        }

        static void Near(double x, double y, FEVector2D v, double tol = 0.01)
        {
            Assert.True(Math.Abs(x - (float)v.x) <= tol && Math.Abs(y - (float)v.y) <= tol, "expected " + x + "," + y + " got " + v);
        }

        static void Near(FEVector2D expected, FEVector2D v, double tol = 0.01)
        {
            Near((float)expected.x, (float)expected.y, v, tol);
        }

        // ---- Nav mesh ----

        /// <summary>
        /// Builds a mesh from (x, y) vertices, clockwise index triples and split nodes, writes it
        /// through RawStream and loads it back as the game loads a .nav file.
        /// </summary>
        static Navigate LoadNav(int[,] verts, int[,] tris, params (int node, NavMesh.DIR dir, int value)[] splits)
        {
            var src = new NavMesh();
            src.vertices = new NavMesh.Vertice[verts.GetLength(0)];
            for (int i = 0; i < src.vertices.Length; ++i)
                src.vertices[i] = new NavMesh.Vertice(verts[i, 0], verts[i, 1], 0);
            src.triangles = new NavMesh.Triangle[tris.GetLength(0)];
            for (int i = 0; i < src.triangles.Length; ++i)
                src.triangles[i] = new NavMesh.Triangle(src) { id = i, area = 1, indices = new[] { tris[i, 0], tris[i, 1], tris[i, 2] } };
            for (int i = 0; i < src.bsp.Length; ++i)
                src.bsp[i] = new NavMesh.BspNode();
            foreach (var s in splits)
            {
                src.bsp[s.node].direction = s.dir;
                src.bsp[s.node].value = s.value;
            }

            var ms = new MemoryStream();
            src.Write(new RawStream(ms));
            ms.Position = 0;
            var nav = new NavMesh();
            nav.Read(new RawStream(ms));
            Assert.Equal(ms.Length, ms.Position);
            nav.Init();
            return new Navigate(nav);
        }

        // An L-shaped corridor of five 10x10 squares: three along y 0..10 (x 0..30), then two
        // up x 20..30 to y 30. The inner corner is vertex 6 at (20, 10).
        static readonly int[,] LVerts =
        {
            { 0, 0 }, { 10, 0 }, { 20, 0 }, { 30, 0 },
            { 0, 10 }, { 10, 10 }, { 20, 10 }, { 30, 10 },
            { 20, 20 }, { 30, 20 }, { 20, 30 }, { 30, 30 },
        };
        static readonly int[,] LTris =
        {
            { 0, 4, 5 }, { 0, 5, 1 }, { 1, 5, 6 }, { 1, 6, 2 }, { 2, 6, 7 },
            { 2, 7, 3 }, { 6, 8, 9 }, { 6, 9, 7 }, { 8, 10, 11 }, { 8, 11, 9 },
        };

        /// <summary>
        /// The L mesh, or its mirror image in the x axis (y negated, windings reversed so the
        /// triangles stay clockwise), which turns the path the other way.
        /// </summary>
        static Navigate LoadL(bool mirror = false)
        {
            var verts = (int[,])LVerts.Clone();
            var tris = (int[,])LTris.Clone();
            if (mirror)
            {
                for (int i = 0; i < verts.GetLength(0); ++i) verts[i, 1] = -verts[i, 1];
                for (int i = 0; i < tris.GetLength(0); ++i) (tris[i, 1], tris[i, 2]) = (tris[i, 2], tris[i, 1]);
            }
            return LoadNav(verts, tris, (0, NavMesh.DIR.Hori, 15), (2, NavMesh.DIR.Vert, mirror ? -15 : 15));
        }

        // A loaded mesh finds a path several triangles long that bends at the inner corner,
        // turning either way.
        [Theory]
        [InlineData(1)]
        [InlineData(-1)]
        public void NavFindsPathAroundCorner(int sy)
        {
            var nav = LoadL(sy < 0);
            var points = new List<FEVector2D>();

            Assert.True(nav.Find(P(3, 6 * sy), P(24, 27 * sy), points));

            Assert.Equal(new[] { P(3, 6 * sy), P(20, 10 * sy), P(24, 27 * sy) }, points);
        }

        // A start on an edge shared by two triangles (here the diagonal of a square) is seen
        // edge-on from the first portal; the path must still bend only at the inner corner, not
        // step back to a vertex of that portal.
        [Fact]
        public void NavPathFromPointOnInnerEdge()
        {
            var nav = LoadL();
            var points = new List<FEVector2D>();

            Assert.True(nav.Find(P(5, 5), P(24, 27), points));
            Assert.Equal(new[] { P(5, 5), P(20, 10), P(24, 27) }, points);

            points.Clear();
            Assert.True(nav.Find(P(25, 25), P(5, 5), points));
            Assert.Equal(new[] { P(25, 25), P(20, 10), P(5, 5) }, points);
        }

        // Lookup through the split tree (a triangle across the root split, one below it) and
        // by directed edge; points off the mesh fail; a path inside one triangle is empty.
        [Fact]
        public void NavLookupAndTrivialPaths()
        {
            var nav = LoadL();
            var points = new List<FEVector2D>();

            Assert.Equal(3, nav.FindTriangle(P(18, 2)).id);
            Assert.Equal(5, nav.FindTriangle(P(27, 4)).id);
            Assert.Equal(5, nav.FindTriangle(new NavMesh.Edge(7, 3)).id);
            Assert.Null(nav.FindTriangle(new NavMesh.Edge(3, 7)));
            Assert.Null(nav.FindTriangle(P(5, 25)));

            Assert.False(nav.Find(P(3, 6), P(5, 25), points));
            Assert.False(nav.Find(P(-1, 5), P(24, 27), points));
            Assert.True(nav.Find(P(1, 8), P(3, 6), points));
            Assert.Empty(points);
        }

        // The first A* step is costed from the start point. In a square fanned into four
        // triangles around (10, 10), a start near the bottom-right must go round by the right
        // triangle, which sees the goal straight, not by the left one next to vertex 0.
        [Fact]
        public void NavCostsFirstStepFromStartPoint()
        {
            var nav = LoadNav(
                new[,] { { 0, 0 }, { 20, 0 }, { 20, 20 }, { 0, 20 }, { 10, 10 } },
                new[,] { { 0, 4, 1 }, { 1, 4, 2 }, { 2, 4, 3 }, { 3, 4, 0 } });
            var points = new List<FEVector2D>();

            Assert.True(nav.Find(P(17, 2), P(10, 18), points));

            Assert.Equal(new[] { P(17, 2), P(10, 18) }, points);
        }

        // ---- Collision shapes and rays ----

        // Circles and axis-aligned boxes: strict touch for circles, corner distance for
        // circle against box, closed bounds for box against box and point.
        [Fact]
        public void CircleAndAxisAlignedBoxChecks()
        {
            var c = new Circle(P(0, 0), 1);
            Assert.True(Collision.CheckCircleAndCircle(c, new Circle(P(1.5, 0), 1)));
            Assert.False(Collision.CheckCircleAndCircle(c, new Circle(P(2, 0), 1)));
            Assert.True(Collision.CheckCircleAndPoint(c, P(0.7, 0.7)));
            Assert.False(Collision.CheckCircleAndPoint(c, P(0.8, 0.8)));

            var box = new AxisAlignedBox(P(10, 5), P(2, 1));
            Assert.True(Collision.CheckCircleAndAxisAlignedBox(new Circle(P(10, 5), F(0.1)), box));
            Assert.True(Collision.CheckCircleAndAxisAlignedBox(new Circle(P(13, 5), F(1.5)), box));
            Assert.False(Collision.CheckCircleAndAxisAlignedBox(new Circle(P(13, 7), F(1.2)), box));
            Assert.True(Collision.CheckAxisAlignedBoxAndAxisAlignedBox(box, new AxisAlignedBox(P(14, 5), P(2, 1))));
            Assert.False(Collision.CheckAxisAlignedBoxAndAxisAlignedBox(box, new AxisAlignedBox(P(14.1, 5), P(2, 1))));
            Assert.True(Collision.CheckAxisAlignedBoxAndPoint(box, P(12, 6)));
            Assert.False(Collision.CheckAxisAlignedBoxAndPoint(box, P(12.05, 6)));
        }

        // Circle, box and triangle pairs overlap when they share a point (touching counts) and
        // are apart when an edge normal of either shape parts them.
        [Fact]
        public void BoxAndTrianglePairChecks()
        {
            var tri = new Triangle { a = P(0, 0), b = P(4, 0), c = P(0, 4) };
            Assert.True(Collision.CheckCircleAndTriangle(new Circle(P(1, 1), F(0.5)), tri));
            Assert.True(Collision.CheckCircleAndTriangle(new Circle(P(2, -0.5), 1), tri));
            Assert.False(Collision.CheckCircleAndTriangle(new Circle(P(3, 3), 1), tri));

            var diamond = new OrientedBox(P(0, 0), P(1, 1), 45);
            Assert.True(Collision.CheckAxisAlignedBoxAndOrientedBox(new AxisAlignedBox(P(0, 0), P(1, 1)), diamond));
            Assert.False(Collision.CheckAxisAlignedBoxAndOrientedBox(new AxisAlignedBox(P(1.2, 1.2), P(0.3, 0.3)), diamond));
            Assert.True(Collision.CheckOrientedBoxAndOrientedBox(diamond, diamond));
            Assert.False(Collision.CheckOrientedBoxAndOrientedBox(diamond, new OrientedBox(P(2, 2), P(1, 1), 45)));
            Assert.True(Collision.CheckAxisAlignedBoxAndTriangle(new AxisAlignedBox(P(4.5, 0.5), P(1, 1)), tri));
            Assert.False(Collision.CheckAxisAlignedBoxAndTriangle(new AxisAlignedBox(P(3, 3), P(0.9, 0.9)), tri));
            Assert.True(Collision.CheckOrientedBoxAndTriangle(diamond, tri));
            Assert.False(Collision.CheckOrientedBoxAndTriangle(new OrientedBox(P(3, 3), P(1, 1), 45), tri));
            Assert.True(Collision.CheckTriangleAndTriangle(tri, new Triangle { a = P(4, 4), b = P(0, 4), c = P(4, 0) }));
            Assert.False(Collision.CheckTriangleAndTriangle(tri, new Triangle { a = P(5, 5), b = P(1, 5), c = P(5, 1) }));
        }

        // Rays against circles (near hit, exit from inside, short, miss) and boxes.
        [Fact]
        public void RaysAgainstCircleAndAxisAlignedBox()
        {
            var circle = new Circle(P(10, 5), 2);
            var through = new Ray(P(0, 5), FEVector2D.right, 20);

            var hit = Collision.Ray(through, circle);
            Assert.True(hit.hit);
            Near(8, 5, hit.point);
            Near(0.4, hit.t, 0.001);
            Near(-1, 0, hit.normal);
            Assert.True(Collision.CheckRayCircle(through, circle));

            var exit = Collision.Ray(new Ray(P(10, 5), P(20, 5)), circle);
            Assert.True(exit.hit);
            Near(12, 5, exit.point);

            var shortRay = new Ray(P(0, 5), P(7, 5));
            Assert.False(Collision.Ray(shortRay, circle).hit);
            Assert.False(Collision.CheckRayCircle(shortRay, circle));
            Assert.False(circle.Ray(shortRay));
            Assert.False(Collision.Ray(new Ray(P(0, 8), P(20, 8)), circle).hit);

            var box = new AxisAlignedBox(P(10, 5), P(2, 1));
            Assert.True(Collision.CheckRayAxisAlignedBox(through, box));
            Assert.False(Collision.CheckRayAxisAlignedBox(new Ray(P(0, 7), P(20, 7)), box));
            var boxHit = Collision.Ray(through, box);
            Assert.True(boxHit.hit);
            Near(8, 5, boxHit.point);
            Near(0.4, boxHit.t, 0.001);
            var fromBelow = Collision.Ray(new Ray(P(11, 0), P(11, 10)), box);
            Near(11, 4, fromBelow.point);
        }

        // The game's rect scope box (origin, direction, length, width) is centred half a
        // length along the normalized direction.
        [Fact]
        public void OrientedBoxFromOriginAndDirection()
        {
            var origin = P(10, 5);
            var box = new OrientedBox(origin, P(3, 4), 10, 2);
            FEVector2D along = P(0.6, 0.8), across = P(-0.8, 0.6);
            FEVector2D centre = origin + along * 5;

            Assert.True(Collision.CheckOrientedBoxAndPoint(box, origin + along * F(9.5)));
            Assert.False(Collision.CheckOrientedBoxAndPoint(box, origin + along * F(10.5)));
            Assert.False(Collision.CheckOrientedBoxAndPoint(box, origin - along * F(0.5)));
            Assert.True(Collision.CheckOrientedBoxAndPoint(box, centre + across * F(0.9)));
            Assert.False(Collision.CheckOrientedBoxAndPoint(box, centre - across * F(1.1)));
            Assert.True(Collision.CheckCircleAndOrientedBox(new Circle(centre + across * F(1.5), F(0.6)), box));
            Assert.False(Collision.CheckCircleAndOrientedBox(new Circle(centre + across * F(1.5), F(0.4)), box));
        }

        // Rays against a box rotated 30 degrees about (10, 5): its edges sit at the centre
        // plus the rotated half extents.
        [Fact]
        public void RaysAgainstOrientedBox()
        {
            var box = new OrientedBox(P(10, 5), P(2, 1), 30);
            double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            Func<double, double, FEVector2D> local = (x, y) => P(10 + x * c - y * s, 5 + x * s + y * c);

            var inside = new Ray(local(-5, 0.5), local(5, 0.5));
            Assert.True(Collision.CheckRayOrientedBox(inside, box));
            var hit = Collision.Ray(inside, box);
            Assert.True(hit.hit);
            Near(local(-2, 0.5), hit.point);
            Near(0.3, hit.t, 0.002);

            var across = Collision.Ray(new Ray(local(1, -4), local(1, 4)), box);
            Assert.True(across.hit);
            Near(local(1, -1), across.point);

            var beside = new Ray(local(-5, 1.5), local(5, 1.5));
            Assert.False(Collision.CheckRayOrientedBox(beside, box));
            Assert.False(Collision.Ray(beside, box).hit);
            Assert.True(Collision.CheckRayOrientedBox(new Ray(local(0, 0), local(0.5, 0)), box));

            // A box used and then moved tests rays against its new edges.
            Assert.False(box.CollidingRay(beside));
            box.center = local(0, 1);
            Assert.True(box.CollidingRay(beside));
        }

        // Sector points within radius and half-angle; circles overlapping either edge count.
        [Fact]
        public void SectorPointsAndCircles()
        {
            var sector = new Sector(P(10, 10), P(2, 0), 5, 30);
            double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
            // 3 along the upper (counter-clockwise) edge, then 1 outward; the lower one mirrored.
            FEVector2D upper = P(10 + 3 * c - s, 10 + 3 * s + c);
            FEVector2D lower = P(10 + 3 * c - s, 10 - 3 * s - c);

            Assert.True(sector.CollidingPoint(P(13, 11)));
            Assert.True(sector.CollidingPoint(P(14.9, 10)));
            Assert.False(sector.CollidingPoint(P(15.1, 10)));
            Assert.False(sector.CollidingPoint(P(12, 12.5)));
            Assert.False(sector.CollidingPoint(P(7, 10)));

            Assert.True(sector.CollidingCircle(new Circle(P(13, 11), F(0.5))));
            Assert.True(sector.CollidingCircle(new Circle(P(15.5, 10), 1)));
            Assert.False(sector.CollidingCircle(new Circle(P(17, 10), 1)));
            Assert.True(sector.CollidingCircle(new Circle(upper, F(1.5))));
            Assert.False(sector.CollidingCircle(new Circle(upper, F(0.8))));
            Assert.True(sector.CollidingCircle(new Circle(lower, F(1.5))));
            Assert.False(sector.CollidingCircle(new Circle(lower, F(0.8))));

            // The rough test widens the half-angle by the circle's size seen from its distance.
            Assert.True(sector.AboutColliding(new Circle(P(11, 10 + Math.Sqrt(3)), F(1.5))));
        }

        // A counter-clockwise convex polygon: points, circles and the first facing edge a ray
        // meets.
        [Fact]
        public void PolygonPointsCirclesAndRays()
        {
            var poly = new Polygon(new List<FEVector2D> { P(10, 0), P(14, 2), P(14, 6), P(10, 8), P(7, 4) });

            Assert.True(poly.CollidingPoint(P(11, 4)));
            Assert.True(poly.CollidingPoint(P(13.9, 5.9)));
            Assert.True(poly.CollidingPoint(P(8, 4)));
            Assert.False(poly.CollidingPoint(P(15, 4)));
            Assert.False(poly.CollidingPoint(P(7, 1)));
            Assert.False(poly.CollidingPoint(P(10, 9)));
            Assert.False(poly.CollidingPoint(P(6, 4)));

            Assert.True(poly.CollidingCircle(new Circle(P(11, 4), F(0.5))));
            Assert.True(poly.CollidingCircle(new Circle(P(15, 4), F(1.5))));
            Assert.False(poly.CollidingCircle(new Circle(P(16, 4), F(1.5))));

            poly.Ray(new Ray(P(0, 5), P(20, 5)), out var hit);
            Assert.True(hit.hit);
            Near(7.75, 5, hit.point);
            poly.Ray(new Ray(P(0, 9), P(20, 9)), out var miss);
            Assert.False(miss.hit);
        }

        // Triangles in either winding (edges inclusive) and segment crossing tests/results.
        [Fact]
        public void TrianglesAndLines()
        {
            var ccw = new Triangle { a = P(0, 0), b = P(4, 0), c = P(0, 4) };
            var cw = new Triangle { a = P(0, 0), b = P(0, 4), c = P(4, 0) };
            foreach (var t in new[] { ccw, cw })
            {
                Assert.True(Collision.CheckTriangleAndPoint(t, P(1, 1)));
                Assert.True(Collision.CheckTriangleAndPoint(t, P(2, 0)));
                Assert.False(Collision.CheckTriangleAndPoint(t, P(3, 3)));
                Assert.False(Collision.CheckTriangleAndPoint(t, P(5, 0)));
                Assert.True(Collision.CheckRayTriangle(new Ray(P(-1, 1), P(5, 1)), t));
                Assert.False(Collision.CheckRayTriangle(new Ray(P(3, 3), P(5, 5)), t));
            }

            var diag = new Ray(P(0, 0), P(4, 4));
            Assert.True(Collision.CheckRayLine(diag, new Line(P(0, 4), P(4, 0))));
            Assert.True(Collision.CheckLineAndLine(new Line(P(4, 4), P(0, 0)), new Line(P(0, 4), P(4, 0))));
            Assert.False(Collision.CheckRayLine(diag, new Line(P(1, 0), P(5, 4))));
            Assert.False(Collision.CheckRayLine(diag, new Line(P(5, 10), P(10, 5))));

            var cross = Collision.Ray(diag, new Line(P(0, 4), P(4, 0)));
            Assert.True(cross.hit);
            Near(2, 2, cross.point);
            Near(0.5, cross.t, 0.001);
            Assert.False(Collision.Ray(diag, new Line(P(5, 10), P(10, 5))).hit);
            Assert.False(Collision.Ray(diag, new Line(P(1, 0), P(5, 4))).hit);

            var lines = Collision.Ray(new Line(P(0, 0), P(1, 1)), new Line(P(0, 4), P(4, 0)));
            Assert.True(lines.hit);
            Near(2, 2, lines.point);
            Near(2, lines.t, 0.001);
        }

        // ---- Steering ----

        class Wall : DynamicObject.IStaticObject
        {
            public OrientedBox shape { get; set; }
            public bool hide { get { return false; } }
        }

        static DynamicObject Mover(double x, double y, int group = 1, int maxNeighbors = 10)
        {
            return new DynamicObject(P(x, y), 1, maxNeighbors) { maxSpeed = 2, group = group };
        }

        /// <summary>
        /// Moves o to (x, y) over one second, which sets its velocity and heading.
        /// </summary>
        static void MoveTo(DynamicObject o, double x, double y)
        {
            o.Update(P(x, y), 1);
        }

        // Seek/Flee/Chase/Escape/OffsetChase aim at the right points.
        [Fact]
        public void SteeringAimsAtTargets()
        {
            var me = Mover(0, 0);
            var target = Mover(10, -2);
            MoveTo(target, 10, 0); // heading (0, 1) at speed 2

            Near(30, 40, me.Seek(P(3, 4)));
            Assert.Equal(FEVector2D.zero, me.Seek(me.position));
            Near(-0.6, -0.8, me.Flee(P(3, 4)));
            // Intercept after 10 / (2 + 2) seconds, where the target will be at (10, 5).
            Near(me.Seek(P(10, 5)), me.Chase(target));
            Near(me.Flee(P(10, 5)), me.Escape(target));
            // Offset (2, -3) in a slower target's frame is (3, 2) in the world: aim at (13, 2) led
            // by |(13, 2)| / (2 + 1) seconds of its speed along its heading.
            var slow = Mover(10, -1);
            MoveTo(slow, 10, 0); // heading (0, 1) at speed 1
            double lead = Math.Sqrt(13 * 13 + 2 * 2) / 3;
            Near(me.Seek(P(13, 2 + lead)), me.OffsetChase(slow, P(2, -3)), 0.05);

            // Once I head toward a target that is crossing my path, I seek it directly.
            MoveTo(me, 1, 0);
            Assert.Equal(me.Seek(target.position), me.Chase(target));
        }

        // Radar picks registered neighbours in range; separation, cohesion and alignment use
        // them, skipping other groups and static objects.
        [Fact]
        public void RadarAndGroupForces()
        {
            var me = Mover(0, 0);
            var b = Mover(3, -1);
            MoveTo(b, 3, 0);
            var c = Mover(-1, 5);
            MoveTo(c, 0, 5);
            var other = Mover(0, -7, group: 2);
            MoveTo(other, 1, -7);
            var far = Mover(100, 0);
            var all = new[] { me, b, c, other, far };
            foreach (var o in all) DynamicObject.AddDetectableObject(o);
            try
            {
                me.UpdateRadar(10);
                Assert.Equal(new object[] { b, c, other }, me.m_caches);
                var capped = Mover(0, 0, maxNeighbors: 1);
                capped.UpdateRadar(10);
                Assert.Equal(new object[] { me }, capped.m_caches);

                me.m_caches.Add(new Wall { shape = new OrientedBox(P(0, 3), P(1, 1), 0) });
                // b at 3 weighs 1 - (3 - 2) / (4 - 2) = 0.5; c at 5 is past 4 radii.
                Near(-25, 0, me.Separation());
                // Same-group mean position (1.5, 2.5); headings (0, 1) and (1, 0).
                Near(me.Seek(P(1.5, 2.5)), me.Cohesion());
                Near(25, 25, me.Alignment());

                var group = new NeighborGroup(1, new List<DynamicObject> { b, c });
                group.ForceUpdate();
                Near(1.5, 2.5, group.mass);
                Near(0.7071, 0.7071, group.heading);
            }
            finally
            {
                foreach (var o in all) DynamicObject.RemoveDetectableObject(o);
            }
        }

        // Raycast reports the earliest hit, moving or static, and skips hidden objects.
        [Fact]
        public void RaycastReportsEarliestHit()
        {
            var me = Mover(0, 0);
            var target = Mover(12, 0);
            MoveTo(target, 10, 0); // coming at me at speed 2
            var near = new Wall { shape = new OrientedBox(P(3, 0), P(0.5, 3), 0) };
            var behind = new Wall { shape = new OrientedBox(P(15, 0), P(0.5, 3), 0) };
            var dir = FEVector2D.right;

            me.m_caches.Add(target);
            var r = me.Raycast(ref dir, 10);
            Assert.Same(target, r.obj);
            Near(8, 0, r.result.point);
            Near(2, r.predTime, 0.01); // 8 at a closing speed of 4

            me.m_caches.Add(behind);
            Assert.Same(target, me.Raycast(ref dir, 10).obj);

            me.m_caches.Add(near);
            r = me.Raycast(ref dir, 10);
            Assert.Same(near, r.obj);
            Near(2.5, 0, r.result.point);

            me.m_caches.Clear();
            me.m_caches.Add(target);
            target.hide = true;
            Assert.False(me.Raycast(ref dir, 10).result.hit);
        }
    }
}
