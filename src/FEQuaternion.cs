/*
 * Represents a rotation as four FEFixed components and provides quaternion arithmetic, conversion
 * to and from Euler angles, angle-axis form and 3×3 matrices, vector rotation, and linear and
 * spherical interpolation. The four-argument and real-plus-vector constructors normalize on
 * construction, and so do the addition, subtraction, negation and quaternion product operators, so
 * those results come out unit length unless every component is zero. The copy constructor, the
 * scalar product operator, FromAngleAxis and FromRotationMatrix set the fields directly and skip
 * normalization. Lerp and Slerp weight their inputs with the scalar operator and combine them with
 * the normalizing addition. LookRotation builds three axes and passes them to FromAxes, which
 * packs them into a matrix for FromRotationMatrix.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

public struct FEQuaternion
    {
        /// <summary>
        /// w is the real part and x, y, z are the vector part, which is how Real and Unreal split
        /// them.
        /// </summary>
        public FEFixed w, x, y, z;

        /// <summary>
        /// Stores the components and then normalizes, so new FEQuaternion(2, 0, 0, 0) becomes (1,
        /// 0, 0, 0); an all-zero input stays zero because Normalize returns early.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEQuaternion(FEFixed _w, FEFixed _x, FEFixed _y, FEFixed _z)
        {
            w = _w;
            x = _x;
            y = _y;
            z = _z;
            Normalize();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEQuaternion(FEFixed _real, FEVector3D _img)
        {
            w = _real;
            x = _img.x;
            y = _img.y;
            z = _img.z;
            Normalize();
        }

        /// <summary>
        /// Copies the components unchanged and does not normalize; the normalize property relies on
        /// this to work on a copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEQuaternion(FEQuaternion other)
        {
            w = other.w;
            x = other.x;
            y = other.y;
            z = other.z;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEFixed Real()
        {
            return w;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector3D Unreal()
        {
            return new FEVector3D(x, y, z);
        }

        public override int GetHashCode()
        {
            return (x.GetHashCode() << 24) + (y.GetHashCode() << 16) + (z.GetHashCode() << 8) + w.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is FEQuaternion)
            {
                return this == (FEQuaternion)obj;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(FEQuaternion x, FEQuaternion y)
        {
            // w is compared exactly, while the vector part goes through FEVector3D equality, which
            // applies FEFixed.Approximately to each component; two quaternions can therefore
            // compare equal with slightly different x, y, z but not with different w.
            return x.w == y.w && x.Unreal() == y.Unreal();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(FEQuaternion x, FEQuaternion y)
        {
            return !(x == y);
        }

        /// <summary>
        /// Shifts only the real part by y and then renormalizes, so the result is a unit quaternion
        /// rather than a plain component sum.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion operator +(FEQuaternion x, FEFixed y)
        {
            FEQuaternion ret = x;
            ret.w += y;
            return ret.normalize;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion operator -(FEQuaternion x, FEFixed y)
        {
            // Reuses the addition above with y negated.
            return (x + y * -FEFixed.One).normalize;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion operator +(FEQuaternion x, FEQuaternion y)
        {
            return (new FEQuaternion(x.w + y.w, x.x + y.x, x.y + y.y, x.z + y.z)).normalize;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion operator -(FEQuaternion x, FEQuaternion y)
        {
            return (new FEQuaternion(x.w - y.w, x.x - y.x, x.y - y.y, x.z - y.z)).normalize;
        }

        /// <summary>
        /// Hamilton product. When the result rotates a vector through the vector operator, y is
        /// applied first and x second. Example: identity times q leaves only y's terms, which gives
        /// q.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion operator *(FEQuaternion x, FEQuaternion y)
        {
            FEQuaternion ret = default(FEQuaternion);
            ret.w = x.w * y.w - x.x * y.x - x.y * y.y - x.z * y.z;
            ret.x = x.w * y.x + x.x * y.w + x.y * y.z - x.z * y.y;
            ret.y = x.w * y.y - x.x * y.z + x.y * y.w + x.z * y.x;
            ret.z = x.w * y.z + x.x * y.y - x.y * y.x + x.z * y.w;
            return ret.normalize;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion operator -(FEQuaternion p)
        {
            // Negating all four components describes the same rotation, and the normalizing
            // constructor keeps the length.
            return new FEQuaternion(-p.w, -p.x, -p.y, -p.z);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion operator *(FEQuaternion p, FEFixed rhs)
        {
            // Scales each component through an object initializer on the parameterless
            // constructor, so unlike the other operators the result is not normalized. Lerp and
            // Slerp depend on this to weight their inputs before adding them.
            return new FEQuaternion() { w = p.w * rhs, x = p.x * rhs, y = p.y * rhs, z = p.z * rhs };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEQuaternion Conj()
        {
            // Negates the vector part. The constructor normalizes, so for a unit quaternion this
            // is the reverse rotation.
            return new FEQuaternion(w, -x, -y, -z);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEQuaternion Inverse()
        {
            // Conj() comes back unit length from its normalizing constructor and is then scaled,
            // through the non-normalizing scalar operator, by one over the squared length of this.
            // For a unit quaternion that factor is 1 and the result is the conjugate. An all-zero
            // input returns the all-zero default instead of inverting zero.
            return (IsZero ? default(FEQuaternion) : Conj() * (w * w + x * x + y * y + z * z).Inverse());
        }
        public bool IsZero
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // Exact comparison against zero with no tolerance; Normalize and Inverse use it to
                // avoid inverting a zero length.
                return (w == FEFixed.Zero && x == FEFixed.Zero && y == FEFixed.Zero && z == FEFixed.Zero);
            }
        }
        public bool IsReal
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // True when the vector part is exactly zero, which the vector rotation operator
                // treats as no rotation.
                return (x == FEFixed.Zero && y == FEFixed.Zero && z == FEFixed.Zero);
            }
        }

        public static FEQuaternion identity
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // (1, 0, 0, 0), which the normalizing constructor leaves unchanged.
                return new FEQuaternion((FEFixed)1, FEVector3D.zero);
            }
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEFixed Dot(FEQuaternion a, FEQuaternion b)
        {
            // Four-component dot product. For unit quaternions it is the cosine of the angle
            // between them as 4D vectors, and its sign tells Lerp and Slerp whether the inputs lie
            // in opposite hemispheres.
            return a.w * b.w + a.x * b.x + a.y * b.y + a.z * b.z;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion Euler(FEFixed X, FEFixed Y, FEFixed Z)
        {
            // Each axis angle is halved because a rotation by a contributes cos(a/2) and sin(a/2).
            // Example: X = Y = Z = 0 gives every c = 1 and every s = 0, so _w = 1 and the others
            // are 0, which is the identity.
            FEFixed cx = FEFixed.Cos(X / 2), sx = FEFixed.Sin(X / 2), cy = FEFixed.Cos(Y / 2), sy = FEFixed.Sin(Y / 2), cz = FEFixed.Cos(Z / 2), sz = FEFixed.Sin(Z / 2);
            FEFixed _w = cx * cy * cz + sx * sy * sz, _x = cx * sy * sz + sx * cy * cz, _y = cx * sy * cz - sx * cy * sz, _z = cx * cy * sz - sx * sy * cz;

            return new FEQuaternion(_w, _x, _y, _z);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector3D ToEulerAngle()
        {
            // The first angle is asin of 2(wx − yz), clamped to [-1, 1] so rounding cannot push
            // Asin outside its domain. The other two come from Atan2, which covers every quadrant.
            // For the identity the arguments are 0, Atan2(0, 1) and Atan2(0, 1), which gives (0,
            // 0, 0).
            return new FEVector3D(
                FEFixed.Asin(FEFixed.Clamp(2 * (w * x - y * z), -FEFixed.One, FEFixed.One)),
                FEFixed.Atan2(2 * (w * y + z * x), 1 - 2 * (x * x + y * y)),
                FEFixed.Atan2(2 * (w * z + x * y), 1 - 2 * (z * z + x * x))
                );
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion FromAngleAxis(FEVector3D p, FEFixed thelta)
        {
            // cos(θ/2) combined with the normalized axis scaled by sin(θ/2) already has unit
            // length, so the fields are set directly. Example: axis (0, 0, 2) with θ = π gives w ≈
            // 0 and z = 1. A zero axis stays zero after normalized, which leaves (cos(θ/2), 0, 0,
            // 0).
            FEFixed _w = FEFixed.Cos(thelta / 2);
            FEVector3D _xyz = p.normalized * FEFixed.Sin(thelta / 2);
            return new FEQuaternion() {
                w = _w,
                x = _xyz.x, y = _xyz.y, z = _xyz.z
            };
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void ToAngleAxis(out FEFixed rfAngle, out FEVector3D rkAxis)
        {
            // The squared length of the vector part picks the case. If it is nonzero, the angle is
            // 2·acos(w), which assumes w is in [-1, 1] as for a unit quaternion, and the axis is
            // the vector part divided by its length. If it is zero, any axis fits a zero angle, so
            // the method reports 0 about (1, 0, 0).
            FEFixed fSqrLength = x * x + y * y + z * z;
            if (fSqrLength > FEFixed.Zero)
            {
                rfAngle = FEFixed.Acos(w) * 2;
                FEFixed fInvLength = fSqrLength.Sqrt().Inverse();
                rkAxis.x = x * fInvLength;
                rkAxis.y = y * fInvLength;
                rkAxis.z = z * fInvLength;
            }
            else
            {
                rfAngle = FEFixed.Zero;
                rkAxis.x = FEFixed.One;
                rkAxis.y = FEFixed.Zero;
                rkAxis.z = FEFixed.Zero;
            }
        }

        /// <summary>
        /// Returns a normalized copy and leaves this value unchanged.
        /// </summary>
        public FEQuaternion normalize
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                FEQuaternion ret = new FEQuaternion(this);
                ret.Normalize();
                return ret;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Normalize()
        {
            // An all-zero quaternion has no direction, and returning here avoids inverting a zero
            // length.
            if (IsZero)
            {
                return;
            }

            // Example: (2, 0, 0, 0) has length 2, so inv = 0.5 and the result is (1, 0, 0, 0).
            FEFixed inv = (w * w + x * x + y * y + z * z).Sqrt().Inverse();
            w *= inv;
            x *= inv;
            y *= inv;
            z *= inv;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion FromAxes(FEVector3D xaxis, FEVector3D yaxis, FEVector3D zaxis)
        {
            // Each axis becomes one column of the matrix, with xaxis in m00, m10 and m20, and so
            // on. For orthonormal axes, the resulting rotation maps the unit x, y and z directions
            // onto the given axes.
            FEMatrix3 axises = new FEMatrix3();
            axises.m00 = xaxis.x;
            axises.m10 = xaxis.y;
            axises.m20 = xaxis.z;
            
            axises.m01 = yaxis.x;
            axises.m11 = yaxis.y;
            axises.m21 = yaxis.z;
            
            axises.m02 = zaxis.x;
            axises.m12 = zaxis.y;
            axises.m22 = zaxis.z;
            return FromRotationMatrix(axises);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion LookRotation(FEVector3D look, FEVector3D up)
        {
            // A zero look direction has no orientation, so the method returns identity. FEVector3D
            // equality is approximate, so near-zero vectors take this path as well.
            if(look == FEVector3D.zero)
                return identity;
            
            var vector = look.normalized;
            // up × forward gives the right axis, and forward × right gives a corrected up, so the
            // three columns are perpendicular even when up is not perpendicular to look. If up is
            // parallel to look, the cross product is zero and Normalize leaves it zero.
            var vector2 = up.Cross(vector);
            vector2.Normalize();
            var vector3 = vector.Cross(vector2);
            vector3.Normalize();
            return FromAxes(vector2, vector3, vector);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion FromRotationMatrix(FEMatrix3 kRot)
        {
            FEQuaternion ret = default(FEQuaternion);
            // When the trace is positive, w is solved from it first. Otherwise the largest
            // diagonal entry decides whether x, y or z is solved from s, which keeps s away from
            // zero in the divisions. Example: the identity matrix has trace 3, so s = sqrt(4)·2 =
            // 4, w = 1 and x = y = z = 0.
            FEFixed fTrace = kRot.m00 + kRot.m11 + kRot.m22;
            FEFixed s;

            if (fTrace > FEFixed.Zero)
            {
                s = (fTrace + FEFixed.One).Sqrt() * 2;
                ret.w = s / 4;
                ret.x = (kRot.m21 - kRot.m12) / s;
                ret.y = (kRot.m02 - kRot.m20) / s;
                ret.z = (kRot.m10 - kRot.m01) / s;
            }
            else if ((kRot.m00 > kRot.m11) && (kRot.m00 > kRot.m22))
            {
                s = (FEFixed.One + kRot.m00 - kRot.m11 - kRot.m22).Sqrt() * 2;
                ret.w = (kRot.m21 - kRot.m12) / s;
                ret.x = s / 4;
                ret.y = (kRot.m01 + kRot.m10) / s;
                ret.z = (kRot.m02 + kRot.m20) / s;
            }
            else if (kRot.m11 > kRot.m22)
            {
                s = (FEFixed.One + kRot.m11 - kRot.m00 - kRot.m22).Sqrt() * 2;
                ret.w = (kRot.m02 - kRot.m20) / s;
                ret.x = (kRot.m01 + kRot.m10) / s;
                ret.y = s / 4;
                ret.z = (kRot.m12 + kRot.m21) / s;
            }
            else
            {
                s = (FEFixed.One + kRot.m22 - kRot.m00 - kRot.m11).Sqrt() * 2;
                ret.w = (kRot.m10 - kRot.m01) / s;
                ret.x = (kRot.m02 + kRot.m20) / s;
                ret.y = (kRot.m12 + kRot.m21) / s;
                ret.z = s / 4;
            }
            // The fields were set directly, so the result is not renormalized here.
            return ret;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEMatrix3 ToRotationMatrix()
        {
            FEMatrix3 ret = default(FEMatrix3);

            // The doubled components are formed once and reused in the products below. The
            // formulas assume a unit quaternion; for the identity every product is 0 and the
            // matrix is the identity.
            FEFixed tx = x + x;
            FEFixed ty = y + y;
            FEFixed tz = z + z;
            FEFixed twx = tx * w;
            FEFixed twy = ty * w;
            FEFixed twz = tz * w;
            FEFixed txx = tx * x;
            FEFixed txy = ty * x;
            FEFixed txz = tz * x;
            FEFixed tyy = ty * y;
            FEFixed tyz = tz * y;
            FEFixed tzz = tz * z;

            ret.m00 = FEFixed.One - (tyy + tzz);
            ret.m01 = txy - twz;
            ret.m02 = txz + twy;
            ret.m10 = txy + twz;
            ret.m11 = FEFixed.One - (txx + tzz);
            ret.m12 = tyz - twx;
            ret.m20 = txz - twy;
            ret.m21 = tyz + twx;
            ret.m22 = FEFixed.One - (txx + tyy);

            return ret;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator *(FEQuaternion rot, FEVector3D v)
        {
            // A real quaternion or a zero vector returns v unchanged, which skips the cross
            // products.
            if (rot.IsReal || v.IsZero)
            {
                return v;
            }

            // Expands q·v·q* as v + 2w(q×v) + 2(q×(q×v)), with q the vector part; this equals the
            // rotation only for a unit quaternion. Example: w = z = 0.707 and v = (1, 0, 0) give
            // uv = (0, 1, 0) and uuv = (-1, 0, 0), so the result is (0, 1, 0).
            FEVector3D qvec = new FEVector3D(rot.x, rot.y, rot.z);
            FEVector3D uv = qvec.Cross(v);
            FEVector3D uuv = qvec.Cross(uv);
            uv *= (FEFixed)2 * rot.w;
            uuv *= 2;

            return v + uv + uuv;
        }
        public override string ToString()
        {
            StringBuilder _sb = new StringBuilder();
            // Writes w first, then x, y and z, separated by commas with no spaces.
            return _sb.Append(w.ToString()).Append(',').Append(x.ToString()).Append(',').Append(y.ToString()).Append(',').Append(z.ToString()).ToString();
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion Lerp(FEQuaternion rkP, FEQuaternion rkQ, FEFixed fT, bool shortestPath = false)
        {
            FEQuaternion rkT;

            // Check for opposite sign quaternions
            FEFixed dot = Dot(rkP, rkQ);
            // Subtracting rkQ·fT is the same as blending toward -rkQ, which is the same rotation
            // reached through the smaller angle. Without shortestPath, both branches blend the
            // same way.
            if (dot < FEFixed.Zero)
            {
                // Yes, so reverse one quaternion if shortestPath only
                if (shortestPath)
                    rkT = rkP*(FEFixed.One-fT) - rkQ*fT;
                else
                    rkT = rkP*(FEFixed.One-fT) + rkQ*fT;
            }
            else
            {
                rkT = rkP*(FEFixed.One-fT) + rkQ*fT;
            }

            // The weighted terms are not normalized, but the addition operator normalizes and this
            // call does so again. fT is not clamped; fT = 0 returns rkP normalized.
            return rkT.normalize;
        }
        
        /// <summary>
        /// Slerp: Spherical interpolation
        /// </summary>
        /// <param name="rkP">FEQuaternion A</param>
        /// <param name="rkQ">FEQuaternion B</param>
        /// <param name="fT">Percentage</param>
        /// <param name="shortestPath">is shortest</param>
        /// <returns>new FEQuaternion</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEQuaternion Slerp(FEQuaternion rkP, FEQuaternion rkQ, FEFixed fT, bool shortestPath = false)
        {
            FEFixed cos = Dot(rkP, rkQ);
            FEQuaternion rkT;
            
            // With shortestPath, a negative cosine is flipped together with rkQ, so the
            // interpolation passes through the smaller angle.
            if (cos.IsNegative && shortestPath)
            {
                cos = -cos;
                rkT = -rkQ;
            }
            else
            {
                rkT = rkQ;
            }

            // As |cos| approaches 1, SinT approaches zero and its inverse would blow up, so nearly
            // parallel inputs fall back to normalized linear blending.
            if (FEFixed.Abs(cos) < (FEFixed)1 - FEFixed.Epsilon)
            {
                // Standard case (slerp)
                FEFixed SinT = (FEFixed.One-cos*cos).Sqrt();
                // Angle is the 4D angle between the inputs, and the weights are sin((1−t)θ)/sinθ
                // and sin(tθ)/sinθ. Example: fT = 0 gives coeff0 = 1 and coeff1 = 0, which returns
                // rkP normalized by the addition.
                FEFixed Angle = FEFixed.Atan2(SinT, cos);
                FEFixed InvSinTheta = SinT.Inverse();

                FEFixed coeff0 = FEFixed.Sin((FEFixed.One - fT) * Angle) * InvSinTheta;
                FEFixed coeff1 = FEFixed.Sin(fT * Angle) * InvSinTheta;
                return rkP*coeff0 + rkT*coeff1;
            }
            else
            {
                return (rkP * (FEFixed.One - fT) + rkT * fT).normalize;
            }
        }
    }
