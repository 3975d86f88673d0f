/*
 * A three-component vector of FEFixed values with scalar and componentwise operators, dot and
 * cross products, normalization, interpolation, projection and angle measures. Equality applies
 * FEFixed.Approximately to each component, and that approximate check controls MoveTowards,
 * LookRotation's zero test, GetRotationTo's fallback-axis test and FEQuaternion equality.
 * GetRotationTo builds an FEQuaternion with the half-way construction. The instance AngleBetween
 * serves both the static wrapper here and FEVector2D.Angle.
 */
using System;
using System.Runtime.CompilerServices;

public struct FEVector3D
    {
        public FEFixed x, y, z;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector3D(FEFixed _x, FEFixed _y, FEFixed _z)
        {
            this.x = _x;
            this.y = _y;
            this.z = _z;
        }

        /// <summary>
        /// z becomes zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector3D(FEVector2D other)
        {
            this.x = other.x;
            this.y = other.y;
            this.z = FEFixed.Zero;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector3D(FEVector3D other)
        {
            this.x = other.x;
            this.y = other.y;
            this.z = other.z;
        }
        
        public FEFixed sqrMagnitude
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return this.x * this.x + this.y * this.y + this.z * this.z;
            }
        }
        
        public FEFixed magnitude
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return this.sqrMagnitude.Sqrt();
            }
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D MoveTowards(FEVector3D from, FEVector3D to, FEFixed delta)
        {
            // to != from is approximate, so points that are nearly equal return to at once.
            if(to != from)
            {
                FEFixed _len = (to - from).magnitude;
                // delta becomes the fraction of the distance to cover. Example: from (0, 0, 0) to
                // (4, 0, 0) with delta 1 gives 0.25 and the point (1, 0, 0). Delta 6 gives 1.5 and
                // returns to, and a negative delta returns from.
                delta /= _len;
                
                if(delta < FEFixed.Zero)
                    return from;
                else if(delta > FEFixed.One)
                    return to;
                else
                    return to * delta + from * (FEFixed.One - delta);
            }
            else
                return to;
        }
        
        public FEVector3D normalized
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                FEVector3D _ret = new FEVector3D(this);
                _ret.Normalize();
                return _ret;
            }
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Normalize()
        {
            // The zero check on the squared length leaves zero vectors unchanged and avoids both a
            // Sqrt and a division by zero.
            FEFixed _len = this.sqrMagnitude;
            if(_len.IsZero) {
                return;
            }

            // Example: (0, 3, 4) has squared length 25 and factor 0.2, which gives (0, 0.6, 0.8).
            FEFixed factor = (FEFixed)1 / (_len.Sqrt());
            this.x *= factor;
            this.y *= factor;
            this.z *= factor;
        }


        
        public bool IsZero
        {
            get
            {
                // Exact test with no tolerance, unlike the == operator.
                return this.x.IsZero && this.y.IsZero && this.z.IsZero;
            }
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector3D Cross(FEVector3D rkVector)
        {
            // Example: right × up = (1, 0, 0) × (0, 1, 0) = (0, 0, 1), which is forward.
            return new FEVector3D(this.y * rkVector.z - this.z * rkVector.y,
                this.z * rkVector.x - this.x * rkVector.z,
                this.x * rkVector.y - this.y * rkVector.x);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEFixed Dot(FEVector3D vec)
        {
            return x * vec.x + y * vec.y + z * vec.z;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEFixed AngleBetween(FEVector3D dest)
        {
            // If either vector has zero length, the result is angle 0.
            FEFixed lenProduct = magnitude * dest.magnitude;

            if (lenProduct == FEFixed.Zero)
            {
                return 0;
            }

                FEFixed f = Dot(dest) / lenProduct;

            // Clamping keeps rounding from pushing the cosine past ±1, which is outside Acos's
            // domain. Example: (1, 0, 0) and (0, 2, 0) have dot 0 and length product 2, so f = 0
            // and the result is π/2.
            f = FEFixed.Clamp(f, -FEFixed.One, FEFixed.One);
            return FEFixed.Acos(f);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEQuaternion GetRotationTo(FEVector3D dest, FEVector3D fallbackAxis)
        {
            // Once normalized, w = |a||b| + a·b together with the axis a×b gives the rotation from
            // this to dest. Example: (1, 0, 0) to (0, 1, 0) gives _sqrt = 1, _dot = 1 and axis (0,
            // 0, 1), which normalizes to (0.707, 0, 0, 0.707), a 90° turn about z.
            FEFixed _sqrt = (this.sqrMagnitude * dest.sqrMagnitude).Sqrt();
            FEFixed _dot = _sqrt + this.Dot(dest);
            FEVector3D _axis;
            // When the vectors point nearly opposite ways, _dot approaches zero and the cross
            // product gives no usable axis. w is then 0, a half turn, about fallbackAxis, or, if
            // that is zero, about (−y, x, 0) or (0, −z, y). Each of those is perpendicular to
            // this, and the |x| > |z| test picks the one that is nonzero. If both inputs are zero,
            // this test is 0 < 0, the cross product is zero, and the result is the all-zero
            // quaternion.
            if(_dot < FEFixed.Epsilon * _sqrt) {
                _dot = FEFixed.Zero;
                _axis = fallbackAxis != zero ? fallbackAxis : (FEFixed.Abs(this.x) > FEFixed.Abs(this.z) ? new FEVector3D(-this.y, this.x, FEFixed.Zero) : new FEVector3D(FEFixed.Zero, -this.z, this.y));
            } else {
                _axis = this.Cross(dest);
            }
            var _quat = new FEQuaternion(_dot, _axis.x, _axis.y, _axis.z);
            _quat.Normalize();
            return _quat;
        }

        public override bool Equals(object obj)
        {
            if (obj is FEVector3D)
            {
                return this == (FEVector3D)obj;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (x.GetHashCode() << 16) + (z.GetHashCode());
        }
        
        public override string ToString()
        {
            return new System.Text.StringBuilder().Append(x.ToString()).Append(',').Append(y.ToString()).Append(',').Append(z.ToString()).ToString();;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D Lerp(FEVector3D from, FEVector3D to, FEFixed factor)
        {
            // factor is not clamped, so values outside 0..1 extrapolate past from or to.
            return from * (FEFixed.One - factor) + to * factor;
        }

        public static FEVector3D one {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { 
                return new FEVector3D((FEFixed)1, (FEFixed)1, (FEFixed)1); 
            } 
        }

        public static FEVector3D zero
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { 
                return new FEVector3D(); 
            } 
        }
        
        public static FEVector3D right = new FEVector3D((FEFixed)1, (FEFixed)0, (FEFixed)0);
        public static FEVector3D up = new FEVector3D((FEFixed)0, (FEFixed)1, (FEFixed)0);
        public static FEVector3D forward = new FEVector3D((FEFixed)0, (FEFixed)0, (FEFixed)1);

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(FEVector3D x, FEVector3D y)
        {
            // Approximate comparison of each component, so this can differ from exact tests such
            // as IsZero.
            return FEFixed.Approximately(x.x, y.x) && FEFixed.Approximately(x.y, y.y) && FEFixed.Approximately(x.z, y.z);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(FEVector3D x, FEVector3D y)
        {
            return !(x == y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator +(FEVector3D x, FEVector3D y)
        {
            return new FEVector3D(x.x + y.x, x.y + y.y, x.z + y.z);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator -(FEVector3D x, FEVector3D y)
        {
            return new FEVector3D(x.x - y.x, x.y - y.y, x.z - y.z);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator *(FEVector3D v, FEFixed s)
        {
            return new FEVector3D(v.x * s, v.y * s, v.z * s);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator *(FEFixed s, FEVector3D v)
        {
            return new FEVector3D(v.x * s, v.y * s, v.z * s);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator /(FEVector3D v, FEFixed s)
        {
            return new FEVector3D(v.x / s, v.y / s, v.z / s);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator *(FEVector3D v, int s)
        {
            return new FEVector3D(v.x * s, v.y * s, v.z * s);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator *(int s, FEVector3D v)
        {
            return new FEVector3D(v.x * s, v.y * s, v.z * s);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator /(FEVector3D v, int scalar)
        {
            return new FEVector3D(v.x / scalar, v.y / scalar, v.z / scalar);
        }

        /// <summary>
        /// 每个分量分别相乘的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator *(FEVector3D x,FEVector3D y)
        {
            return new FEVector3D(x.x * y.x,x.y * y.y,x.z * y.z);
        }
        
        /// <summary>
        /// 每个分量分别相除的结果
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D operator /(FEVector3D x,FEVector3D y)
        {
            return new FEVector3D(x.x / y.x,x.y / y.y,x.z / y.z);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D Scale(FEVector3D x,FEVector3D y)
        {
            return x * y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEFixed AngleBetween(FEVector3D x,FEVector3D y)
        {
            return x.AngleBetween(y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector3D Project(FEVector3D x,FEVector3D y)
        {
            // Scales y by (x·y)/|y|², so y must be nonzero. Example: x = (2, 3, 0) and y = (0, 0,
            // 5) give (0, 0, 0).
            return y * (x.Dot(y) / y.sqrMagnitude);
        }
    }
