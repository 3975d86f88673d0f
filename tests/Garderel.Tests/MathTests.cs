/*
 * Tests the 16.16 fixed-point number type and the math built on it: arithmetic and rounding,
 * square roots, table and interpolated trigonometry, 2D and 3D vectors, quaternions, matrices, a
 * transform tree with change events, cached splines written through RawStream, and the seeded
 * FastRandom. Expected values are written as doubles and turned into FEFixed through float by F.
 * The Near overloads compare results within an absolute tolerance, and check vectors and
 * quaternions one component at a time. Tolerances are wider where the code under test reads lookup
 * tables than where it interpolates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Util;
using Xunit;

namespace Garderel.Tests
{
    public class MathTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so Boot.Init runs before each
        /// one.
        /// </summary>
        public MathTests()
        {
            Boot.Init();
        }

        /// <summary>
        /// Converts through float to use FEFixed's float conversion. Values such as 3.375 and -0.25
        /// are exact in 16.16, so Assert.Equal can compare them bit for bit.
        /// </summary>
        static FEFixed F(double v) { return (FEFixed)(float)v; }

        static void Near(double expected, FEFixed actual, double tol)
        {
            // Turns actual back into float before subtracting, so tol is an absolute bound and not
            // a relative one. The message shows both values when the check fails.
            Assert.True(Math.Abs(expected - (float)actual) <= tol, "expected " + expected + " got " + actual);
        }

        /// <summary>
        /// Each component gets its own expected value and the same tolerance.
        /// </summary>
        static void Near(double x, double y, FEVector2D v, double tol)
        {
            Near(x, v.x, tol);
            Near(y, v.y, tol);
        }

        static void Near(double x, double y, double z, FEVector3D v, double tol)
        {
            Near(x, v.x, tol);
            Near(y, v.y, tol);
            Near(z, v.z, tol);
        }

        /// <summary>
        /// Compares component by component, so a quaternion and its negation count as different
        /// here even though they describe the same rotation. Any code that round-trips a quaternion
        /// must therefore keep its sign.
        /// </summary>
        static void Near(FEQuaternion expected, FEQuaternion actual, double tol)
        {
            Near(expected.w, actual.w, tol);
            Near(expected.x, actual.x, tol);
            Near(expected.y, actual.y, tol);
            Near(expected.z, actual.z, tol);
        }

        /// <summary>
        /// Degrees to radians, for the System.Math reference values.
        /// </summary>
        static double Rad(double deg) { return deg * Math.PI / 180; }

        /// <summary>
        /// Builds a vector from fractional doubles by putting each component through F.
        /// </summary>
        static FEVector3D V(double x, double y, double z) { return new FEVector3D(F(x), F(y), F(z)); }

        // 16.16 operators, mixed int operands and DIMI ten-thousandths.
        [Fact]
        public void FixedPointArithmetic()
        {
            // 1.5 * 2.25 = 3.375 is exact in 16.16, so the product must match bit for bit.
            Assert.Equal(F(3.375), F(1.5) * F(2.25));
            Assert.Equal(F(-3.5), F(-7) / F(2));
            // Dividing by a plain int operand: 7 / 2 = 3.5.
            Assert.Equal(F(3.5), (FEFixed)7 / 2);
            Assert.Equal(F(4.5), F(1.5) * 3);
            Assert.Equal(F(0.5), F(2).Inverse());
            // New(3, 2) is the fraction 3/2.
            Assert.Equal(F(1.5), FEFixed.New(3, 2));
            // DIMI holds ten-thousandths, so 15000 / 10000 = 1.5 and -2500 / 10000 = -0.25.
            Assert.Equal(F(1.5), (FEFixed)new FEFixed.DIMI { v = 15000 });
            Assert.Equal(F(-0.25), FEFixed.DIMI.InnerNew(-2500));
            // The int cast truncates toward zero, so -1.5 becomes -1 and not -2.
            Assert.Equal(-1, (int)F(-1.5));
            // RoundToInt sends halves away from zero: 2.5 becomes 3 and -2.5 becomes -3.
            Assert.Equal(3, F(2.5).RoundToInt());
            Assert.Equal(-3, F(-2.5).RoundToInt());
            // The ceiling of -1.5 is -1 and the floor is -2. The instance and static forms must
            // agree.
            Assert.Equal((-1, -2), (F(-1.5).CeilToInt(), F(-1.5).FloorToInt()));
            Assert.Equal((-1, -2), (FEFixed.CeilToInt(F(-1.5)), FEFixed.FloorToInt(F(-1.5))));
        }

        // Sqrt below, inside and above the 2^47 raw switch; roots of 32768..46341 once
        // overflowed an int.
        [Theory]
        [InlineData(2L, 1.41421)]
        [InlineData(1600000000L, 40000)]
        [InlineData(4000000000L, 63245.55)]
        public void SqrtOfWholeNumbers(long v, double root)
        {
            // The tolerance is relative, at 1e-5 of the root: that allows about 0.4 at 40000 and
            // about 0.63 at 63245.55.
            Near(root, new FEFixed(v).Sqrt(), root * 1e-5);
        }

        // Fractions, zero, and the error on a negative.
        [Fact]
        public void SqrtOfFractionZeroAndNegative()
        {
            Near(0.5, F(0.25).Sqrt(), 1e-4);
            Assert.Equal(FEFixed.Zero, FEFixed.Zero.Sqrt());
            // xUnit's Assert.Throws wants exactly System.Exception, not a subclass of it.
            Assert.Throws<Exception>(() => F(-1).Sqrt());
        }

        // Table sin/cos in every quadrant, negative and wrapped angles (lower-entry lookup,
        // so within one table step).
        [Theory]
        [InlineData(30)]
        [InlineData(135)]
        [InlineData(210)]
        [InlineData(300)]
        [InlineData(-60)]
        [InlineData(400)]
        public void SinCosTable(int deg)
        {
            // A tolerance of 0.002 covers the gap of one table entry. -60 and 400 (400 - 360 = 40)
            // must come out the same as their in-range equivalents.
            Near(Math.Sin(Rad(deg)), FEFixed.Sin(deg), 0.002);
            Near(Math.Cos(Rad(deg)), FEFixed.Cos(deg), 0.002);
        }

        // RealSin/RealCos interpolate between table entries.
        [Theory]
        [InlineData(10.3)]
        [InlineData(100.7)]
        [InlineData(200.05)]
        [InlineData(-47.2)]
        [InlineData(725.5)]
        public void RealSinCosInterpolate(double deg)
        {
            FEFixed a = F(deg);
            // exact is the angle after 16.16 rounding. The reference therefore gets the same input
            // as the code under test, and the 1e-4 tolerance measures only the interpolation
            // error.
            double exact = (float)a;
            Near(Math.Sin(Rad(exact)), FEFixed.RealSin(a), 1e-4);
            Near(Math.Cos(Rad(exact)), FEFixed.RealCos(a), 1e-4);
        }

        // Asin/Acos in degrees on both signs, including the ends of the table.
        [Fact]
        public void AsinAcos()
        {
            // Results are in degrees. ±1 are the ends of the table and get the tightest tolerance;
            // 0.9 gives 64.158° and is allowed 0.1.
            Near(30, FEFixed.Asin(F(0.5)), 0.05);
            Near(-30, FEFixed.Asin(F(-0.5)), 0.05);
            Near(64.158, FEFixed.Asin(F(0.9)), 0.1);
            Near(90, FEFixed.Asin(FEFixed.One), 0.01);
            Near(-90, FEFixed.Asin(-FEFixed.One), 0.01);
            // The expected values follow acos = 90° - asin: 90 + 30 = 120 for -0.5, and 90 -
            // 64.158 = 25.842 for 0.9.
            Near(120, FEFixed.Acos(F(-0.5)), 0.05);
            Near(25.842, FEFixed.Acos(F(0.9)), 0.1);
            Near(180, FEFixed.Acos(-FEFixed.One), 0.01);
        }

        // Atan2 returns 0..360 by quadrant, with the x == 0 special cases.
        [Theory]
        [InlineData(3, 4, 36.87)]
        [InlineData(1, -1, 135)]
        [InlineData(-3, -4, 216.87)]
        [InlineData(-1, 1, 315)]
        [InlineData(0, -1, 180)]
        [InlineData(1, 0, 90)]
        [InlineData(-1, 0, -90)]
        [InlineData(0, 0, 0)]
        public void Atan2Quadrants(double y, double x, double deg)
        {
            // Arguments come as (y, x), but results are mapped to 0..360. For (-3, -4), 180 +
            // 36.87 = 216.87; for (-1, 1) the result is 315, not -45. The x == 0 rows expect 90
            // when y > 0, -90 when y < 0, and 0 at the origin.
            Near(deg, FEFixed.Atan2(F(y), F(x)), 0.1);
        }

        // Ratios past the last atan entry (within 0.09 degrees of vertical) must still honour
        // the quadrant.
        [Theory]
        [InlineData(-1000, 1, 270.06)]
        [InlineData(-1000, -1, 269.94)]
        [InlineData(1000, -1, 90.06)]
        public void Atan2SteepRatiosKeepQuadrant(double y, double x, double deg)
        {
            // atan(1000) is 89.94°. So (-1000, 1) lands at 360 - 89.94 = 270.06, (-1000, -1) at
            // 180 + 89.94 = 269.94, and (1000, -1) at 180 - 89.94 = 90.06.
            Near(deg, FEFixed.Atan2(F(y), F(x)), 0.1);
        }

        // Tangent is sine over cosine in 16.16.
        [Fact]
        public void TanIsSinOverCos()
        {
            // Tan takes whole degrees. The RealTan reference values are tan 30° = 0.57735 and tan
            // -60° = -1.73205.
            Near(1, FEFixed.Tan(45), 0.005);
            Near(0.57735, FEFixed.RealTan(30), 0.001);
            Near(-1.73205, FEFixed.RealTan(-60), 0.002);
        }

        // 2D/3D vector normalize (axis snap, zero stays zero), rotate, Det, Cross.
        [Fact]
        public void VectorNormalizeRotateDet()
        {
            // (3, 4) has length 5 and normalizes to (0.6, 0.8). An input on an axis must come out
            // as exactly (0, -1), and the zero vector stays zero instead of dividing by zero.
            Near(0.6, 0.8, new FEVector2D(3, 4).normalized, 0.0005);
            Assert.Equal(new FEVector2D(0, -1), new FEVector2D(0, -5).normalized);
            Assert.Equal(FEVector2D.zero, FEVector2D.zero.normalized);
            // Rotating (2, 0) by 30° gives (2·cos30, 2·sin30) = (1.732, 1), so positive angles
            // turn anticlockwise; -90 takes (1, 0) to (0, -1).
            Near(1.7320, 1, new FEVector2D(2, 0).Rotate(30), 0.005);
            Near(0, -1, new FEVector2D(1, 0).Rotate(-90), 0.001);
            // RotateACW90 maps (x, y) to (-y, x), and RotateCW90 maps it to (y, -x).
            Assert.Equal(new FEVector2D(-2, 1), new FEVector2D(1, 2).RotateACW90());
            Assert.Equal(new FEVector2D(2, -1), new FEVector2D(1, 2).RotateCW90());
            // Det(a, b) = a.x·b.y - a.y·b.x. For (3, 1) and (1, -2) that is 3·(-2) - 1·1 = -7.
            Assert.Equal(F(1), FEVector2D.Det(FEVector2D.right, FEVector2D.up));
            Assert.Equal(F(-7), new FEVector2D(3, 1).Det(new FEVector2D(1, -2)));
            Near(1 / 3.0, 2 / 3.0, 2 / 3.0, new FEVector3D(1, 2, 2).normalized, 0.0005);
            Assert.True(FEVector3D.right.Cross(FEVector3D.up) == FEVector3D.forward);
        }

        // Euler (Z, then X, then Y), FromAngleAxis and LookRotation applied to vectors.
        [Fact]
        public void QuaternionRotatesVectors()
        {
            // The order matters in the third case. Z first takes up to (-1, 0, 0), then Y turns
            // that into (0, 0, 1). Applying Y first would leave up unchanged, and Z would then
            // give (-1, 0, 0).
            Near(1, 0, 0, FEQuaternion.Euler(0, 90, 0) * FEVector3D.forward, 0.003);
            Near(0, 0, 1, FEQuaternion.Euler(90, 0, 0) * FEVector3D.up, 0.003);
            Near(0, 0, 1, FEQuaternion.Euler(0, 90, 90) * FEVector3D.up, 0.003);
            // The axis (0, 0, 5) is not unit length, yet it must rotate exactly as a unit z axis
            // does.
            Near(0, 1, 0, FEQuaternion.FromAngleAxis(new FEVector3D(0, 0, 5), 90) * FEVector3D.right, 0.003);
            // A 120° turn about forward takes right to (cos120, sin120, 0) = (-0.5, 0.866, 0).
            Near(-0.5, 0.8660, 0, FEQuaternion.FromAngleAxis(FEVector3D.forward, 120) * FEVector3D.right, 0.003);

            // Looking along (2, 0, 0) with up kept as up sends forward to +x and right to -z; the
            // direction's length does not matter.
            var look = FEQuaternion.LookRotation(new FEVector3D(2, 0, 0), FEVector3D.up);
            Near(1, 0, 0, look * FEVector3D.forward, 0.003);
            Near(0, 1, 0, look * FEVector3D.up, 0.003);
            Near(0, 0, -1, look * FEVector3D.right, 0.003);
        }

        // ToRotationMatrix then FromRotationMatrix gives the quaternion back through each
        // branch: trace > 0, then m00, m11 or m22 largest.
        [Theory]
        [InlineData(1, 2, 3, 50)]
        [InlineData(1, 0.2, 0.1, 160)]
        [InlineData(0.2, 1, 0.1, 160)]
        [InlineData(0.1, 0.2, 1, 160)]
        public void RotationMatrixRoundTrip(double ax, double ay, double az, int deg)
        {
            // For the 3×3 part the trace is 1 + 2·cos θ. At 50° that is 1 + 2·0.643 = 2.29 > 0. At
            // 160° it is 1 + 2·(-0.94) = -0.88, so the largest diagonal entry picks the branch
            // instead.
            var q = FEQuaternion.FromAngleAxis(V(ax, ay, az), deg);
            var m = q.ToRotationMatrix();
            var v = V(0.3, -0.5, 0.8);
            // Multiplies rows of m by v taken as a column vector, which fixes the meaning of mRC
            // as row R, column C.
            var byMatrix = new FEVector3D(m.m00 * v.x + m.m01 * v.y + m.m02 * v.z,
                m.m10 * v.x + m.m11 * v.y + m.m12 * v.z,
                m.m20 * v.x + m.m21 * v.y + m.m22 * v.z);
            var byQuat = q * v;
            Near(byQuat.x, byQuat.y, byQuat.z, byMatrix, 0.003);
            // Compared component by component, so FromRotationMatrix must also choose the same
            // sign as q.
            Near(q, FEQuaternion.FromRotationMatrix(m), 0.003);
        }

        // Lerp and Slerp honour t, and shortestPath flips a negated end back.
        [Fact]
        public void LerpSlerpQuarterWay()
        {
            var p = FEQuaternion.identity;
            var q = FEQuaternion.FromAngleAxis(FEVector3D.forward, 90);
            // A quarter of the way from identity to a 90° turn about forward is a 22.5° turn. The
            // quaternion therefore holds half that angle: w = cos 11.25°, z = sin 11.25°.
            var slerp = new FEQuaternion { w = F(Math.Cos(Rad(11.25))), z = F(Math.Sin(Rad(11.25))) };
            // Lerp blends 0.75·(1, 0) + 0.25·(cos45, sin45) = (0.92678, 0.17678), then divides by
            // its length 0.94349 to give (0.98229, 0.18737).
            var nlerp = new FEQuaternion { w = F(0.98229), z = F(0.18737) };

            Near(slerp, FEQuaternion.Slerp(p, q, F(0.25)), 0.003);
            Near(nlerp, FEQuaternion.Lerp(p, q, F(0.25)), 0.003);
            // -q is the same rotation as q. With shortestPath set to true, it must give the same
            // quarter-way results as q itself.
            Near(slerp, FEQuaternion.Slerp(p, -q, F(0.25), true), 0.003);
            Near(nlerp, FEQuaternion.Lerp(p, -q, F(0.25), true), 0.003);
        }

        // MakeTransform scales, then rotates, then translates a point.
        [Fact]
        public void Matrix4TransformsPoint()
        {
            var m = new FEMatrix4();
            m.MakeTransform(new FEVector3D(1, 2, 3), new FEVector3D(2, 3, 1), FEQuaternion.FromAngleAxis(FEVector3D.forward, 90));
            // Scale (2, 3, 1) takes (1, 1, 0) to (2, 3, 0). A 90° turn about forward gives (-3, 2,
            // 0), and adding (1, 2, 3) gives (-2, 4, 3).
            Near(-2, 4, 3, m * new FEVector3D(1, 1, 0), 0.005);
        }

        // A child's world position, rotation and scale go through its parent; setting the world
        // position back gives the local one; TransformPoint agrees with LocalToWorld.
        [Fact]
        public void TransformTree()
        {
            var parent = new FETransform();
            parent.localPosition = new FEVector3D(10, 0, 0);
            parent.localRotation = FEQuaternion.FromAngleAxis(FEVector3D.up, 90);
            parent.localScale = new FEVector3D(2, 2, 2);
            var child = new FETransform { parent = parent };
            child.localPosition = new FEVector3D(1, 0, 0);
            child.localRotation = FEQuaternion.FromAngleAxis(FEVector3D.up, 90);
            child.localScale = new FEVector3D(1, 3, 1);

            // The child's local (1, 0, 0) is scaled by 2 to (2, 0, 0) and turned 90° about up to
            // (0, 0, -2). Adding the parent's (10, 0, 0) gives (10, 0, -2).
            Near(10, 0, -2, child.position, 0.005);
            // The two 90° turns about up add to 180°, which sends forward to (0, 0, -1).
            Near(0, 0, -1, child.forward, 0.005);
            // World scale is the component-wise product: (1, 3, 1)·2 = (2, 6, 2).
            Near(2, 6, 2, child.scale, 0.0001);
            var local = new FEVector3D(0, F(0.5), 1);
            // (0, 0.5, 1) is scaled to (0, 1.5, 1), turned to (1, 1.5, 0) and moved by the child's
            // (1, 0, 0) to (2, 1.5, 0). The parent then scales it to (4, 3, 0), turns it to (0, 3,
            // -4) and moves it to (10, 3, -4).
            Near(10, 3, -4, child.TransformPoint(local), 0.01);
            Near(10, 3, -4, child.LocalToWorld(local), 0.01);

            child.position = new FEVector3D(10, 4, -6);
            // Working backward: (10, 4, -6) minus the parent's position is (0, 4, -6). Undoing the
            // parent's turn gives (6, 4, 0), and dividing by its scale 2 gives (3, 2, 0).
            Near(3, 2, 0, child.localPosition, 0.005);
        }

        // onChanged fires once per real change and not for equal values or parent moves.
        [Fact]
        public void TransformChangedFiresOncePerChange()
        {
            var parent = new FETransform();
            var t = new FETransform();
            var fired = new List<TransformType>();
            t.onChanged.Add(fired.Add);

            t.localPosition = new FEVector3D(1, 2, 3);
            t.localPosition = new FEVector3D(1, 2, 3);
            t.localRotation = new FEQuaternion { w = F(2) };
            t.localRotation = FEQuaternion.FromAngleAxis(FEVector3D.up, 30);
            t.localRotation = FEQuaternion.FromAngleAxis(FEVector3D.up, 30);
            t.localScale = FEVector3D.one;
            t.localScale = new FEVector3D(2, 2, 2);
            t.parent = parent;
            t.parent = parent;
            parent.localPosition = new FEVector3D(5, 0, 0);

            // Three rotation writes and two scale writes yield one event each. The list's order is
            // the order of the writes, and moving the parent adds nothing to t's list.
            Assert.Equal(new[] { TransformType.Position, TransformType.Rotation, TransformType.Scale, TransformType.Parent }, fired);
        }

        static FECacheSpline MakeSpline()
        {
            // The samples form an L shape, 10 units along x and then 10 along y, so Length 20 is
            // the full path. look holds the direction at each sample.
            return new FECacheSpline
            {
                Id = 7,
                Length = F(20),
                position = new List<FEVector3D> { new FEVector3D(0, 0, 0), new FEVector3D(10, 0, 0), new FEVector3D(10, 10, 0) },
                look = new List<FEVector3D> { FEVector3D.right, FEVector3D.right, FEVector3D.up },
                up = new List<FEVector3D> { FEVector3D.forward, FEVector3D.forward, FEVector3D.forward },
            };
        }

        // A spline written through RawStream reads back whole and interpolates between samples.
        [Fact]
        public void SplineRoundTripAndSampling()
        {
            var ms = new MemoryStream();
            MakeSpline().Write(new RawStream(ms));
            // Rewind so that Read starts at the first byte written.
            ms.Position = 0;
            var s = new FECacheSpline();
            s.Read(new RawStream(ms));

            // A position equal to the length shows that Read consumed every byte Write produced.
            Assert.Equal(ms.Length, ms.Position);
            Assert.Equal(7, s.Id);
            Assert.Equal(F(20), s.Length);
            Assert.Equal(3, s.Count);
            Assert.True(s.up[2] == FEVector3D.forward);
            // A parameter of 0.25 of 20 is 5 units along the first leg. 0.75 is 15 units: 5 up the
            // second leg, at (10, 5, 0).
            Near(5, 0, 0, s.GetPositionOnSpline(F(0.25)), 0.0001);
            Near(10, 5, 0, s.GetPositionOnSpline(F(0.75)), 0.0001);
            Near(10, 10, 0, s.GetPositionOnSpline(FEFixed.One), 0.0001);
            // Halfway between samples 1 and 2, the look vectors right and up blend to (0.5, 0.5,
            // 0), which is not rescaled to unit length.
            Near(0.5, 0.5, 0, s.GetTangentToSpline(F(0.75)), 0.0001);
        }

        // Equal seeds give equal sequences (seed 1 starts the Park-Miller sequence), and
        // Initialise restarts it.
        [Fact]
        public void RandomIsDeterministic()
        {
            var a = new FastRandom(1);
            // Each step multiplies by 16807 modulo 2^31 - 1. Seed 1 gives 16807, then 16807² =
            // 282475249, which is still below the modulus.
            Assert.Equal(new[] { 16807, 282475249, 1622650073 }, new[] { a.Next(), a.Next(), a.Next() });

            var r1 = new FastRandom(12345);
            var r2 = new FastRandom(12345);
            var first = new List<FEFixed>();
            for (int i = 0; i < 50; ++i)
            {
                first.Add(r1.Range01());
                Assert.Equal(first[i], r2.Range01());
            }
            // Initialise with the same seed restarts at the first value. The neighbouring seed
            // 12346 must already differ on the first draw.
            r1.Initialise(12345);
            Assert.Equal(first[0], r1.Range01());
            Assert.NotEqual(first[0], new FastRandom(12346).Range01());
        }

        // Range stays in its bounds (int upper exclusive) and reaches every int value.
        [Fact]
        public void RandomRangeBounds()
        {
            var r = new FastRandom(7);
            var seen = new HashSet<int>();
            for (int i = 0; i < 1000; ++i)
            {
                // -5..4 gives ten possible values, and 1000 draws must hit all of them. The
                // FEFixed overload may return either end.
                int n = r.Range(-5, 5);
                Assert.InRange(n, -5, 4);
                seen.Add(n);
                FEFixed f = r.Range(F(-2), F(3));
                Assert.True(f >= F(-2) && f <= F(3), f.ToString());
            }
            Assert.Equal(10, seen.Count);
            // Next(1) can only give 0, and Next(0) is rejected.
            Assert.Equal(0, r.Next(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => r.Next(0));
        }

        // onUnitSphere gives unit vectors on both hemispheres.
        [Fact]
        public void RandomUnitSphereCoversBothHemispheres()
        {
            var r = new FastRandom(99);
            int below = 0, above = 0;
            for (int i = 0; i < 200; ++i)
            {
                var v = r.onUnitSphere;
                // Each vector must have length 1 within 0.01. A cap z > 0.5 holds a quarter of a
                // sphere's area, so 200 uniform draws expect about 50 per cap; the test asks for
                // more than 20.
                Near(1, v.magnitude, 0.01);
                if (v.z < F(-0.5)) below++;
                if (v.z > F(0.5)) above++;
            }
            Assert.True(below > 20 && above > 20, below + " below, " + above + " above");
        }
    }
}
