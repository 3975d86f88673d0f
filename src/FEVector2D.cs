/*
 * A two-component vector of FEFixed values with arithmetic operators, dot and cross (determinant)
 * products, normalization, rotation and conversion to and from FEVector3D. Rotation treats the
 * vector and the rotator as complex numbers. RotateS does the complex product, and Rotate(angle),
 * Rotate(FEVector2D) and the two 90-degree helpers each build a rotator and pass it to RotateS.
 * Equality compares components exactly, unlike FEVector3D's approximate check. Angle converts both
 * inputs to FEVector3D with z = 0 and measures there.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

public struct FEVector2D
    {
        public FEFixed x, y;

        /// <summary>
        /// The second parameter fills y.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector2D(FEFixed _x, FEFixed _z)
        {
            this.x = _x;
            this.y = _z;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector2D(FEVector2D other)
        {
            this.x = other.x;
            this.y = other.y;
        }

        /// <summary>
        /// Keeps x and y and drops z.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector2D(FEVector3D other)
        {
            this.x = other.x;
            this.y = other.y;
        }

        /// <summary>
        /// Returns a normalized copy and leaves this value unchanged.
        /// </summary>
        public FEVector2D normalized
        {
            get
            {
                FEVector2D ret = new FEVector2D(this);
                ret.Normalize();
                return ret;
            }
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Normalize()
        {
            FEFixed len = magnitude;
            // A zero vector has no direction and stays zero.
            if(len.IsZero)
            {
                return;
            }
            else if (this.x == 0)
            {
                // A vector with x = 0 lies along y, so y is set to ±1 from its sign without
                // dividing. Example: (0, -3) becomes (0, -1).
                this.y =y > 0 ? FEFixed.One : -FEFixed.One;
                return;
            }
            else if (this.y == 0)
            {
                // Likewise, a vector with y = 0 gets x = ±1. Example: (5, 0) becomes (1, 0).
                this.x = x > 0 ? FEFixed.One : -FEFixed.One;
                return;
            }
            
            // In the general case each component is divided by the length. Example: (3, 4) has
            // length 5 and factor 0.2, which gives (0.6, 0.8).
            FEFixed factor = FEFixed.One / len;
            this.x *= factor;
            this.y *= factor;
        }

        public FEFixed sqrMagnitude
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return this.x * this.x + this.y * this.y;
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

        public bool IsZero
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return this.x.IsZero && y.IsZero;
            }
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool AboutZero()
        {
            // Applies FEFixed.AboutZero to each component, which allows a tolerance, whereas
            // IsZero is exact.
            return this.x.AboutZero() && y.AboutZero();
        }

        public override bool Equals(object obj)
        {
            if (obj is FEVector2D)
            {
                return this == (FEVector2D)obj;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (x.GetHashCode() << 16) + (y.GetHashCode());
        }
        
        public override string ToString()
        {
            return new StringBuilder().Append(x.ToString()).Append(',').Append(y.ToString()).ToString();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D Lerp(FEVector2D from, FEVector2D to, FEFixed factor)
        {
            // factor is not clamped, so values outside 0..1 extrapolate. Example: factor 0.25
            // gives 0.75·from + 0.25·to.
            return from * (FEFixed.One - factor) + to * factor;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEFixed Dot(FEVector2D v)
        {
            return this.x * v.x + this.y * v.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEFixed Cross(FEVector2D v)
        {
            // The z component of the 3D cross product; it is positive when v lies counterclockwise
            // from this.
            return this.x * v.y - this.y * v.x;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector2D Rotate(FEFixed angle)
        {
            // (cos a, sin a) is a unit rotator, so the length of this is kept. Example: (1, 0)
            // rotated by π/2 gives (0, 1) up to rounding.
            return RotateS(new FEVector2D(FEFixed.Cos(angle), FEFixed.Sin(angle)));
        }
        
        // 有缓存的旋转90度
        private static readonly FEVector2D AC90 = new FEVector2D(0, 1);
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector2D RotateACW90()
        {
            // Multiplying by (0, 1) maps (x, y) to (−y, x).
            return RotateS(AC90);
        }
        
        private static readonly FEVector2D CW90 = new FEVector2D(0, -1);
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector2D RotateCW90()
        {
            // Multiplying by (0, −1) maps (x, y) to (y, −x).
            return RotateS(CW90);
        }
        
        /// <summary>
        /// 宽松的旋转：1. 除了速度非常小的时候，降低三角函数调用的开销（不精确）。2. 适用于需要不停的进行旋转操作的情况
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector2D Rotate(FEVector2D v)
        {
            // v is normalized first, so only its direction is applied and the length of this is
            // kept.
            return RotateS(v.normalized);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEVector2D RotateS(FEVector2D v)
        {
            // Complex product (x + iy)(v.x + i·v.y). v is used as given, so a non-unit v also
            // scales the result by its length.
            return new FEVector2D(x * v.x - y * v.y, x * v.y + y * v.x);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public FEFixed Det(FEVector2D to)
        {
            return Det(this, to);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static public FEFixed Det(FEVector2D from,FEVector2D to)
        {
            // Gives the same value as Cross.
            return from.x * to.y - from.y * to.x;
        }
        public static FEVector2D one
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get {
                return new FEVector2D((FEFixed)1, (FEFixed)1); 
            }
        }
        public static FEVector2D zero {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { 
                // The default struct, with both components zero.
                return new FEVector2D(); 
            } 
        }
        public static FEVector2D right = new FEVector2D((FEFixed)1, (FEFixed)0); 
        public static FEVector2D left = new FEVector2D((FEFixed)(-1), (FEFixed)0); 
        public static FEVector2D up = new FEVector2D((FEFixed)0, (FEFixed)1);
        public static FEVector2D down = new FEVector2D((FEFixed)0, (FEFixed)(-1));

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator ==(FEVector2D a, FEVector2D b)
        {
            // Compares components exactly with no tolerance.
            return (a.x == b.x && a.y == b.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool operator !=(FEVector2D a, FEVector2D b)
        {
            return !(a == b);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D operator +(FEVector2D a, FEVector2D b)
        {
            return new FEVector2D(a.x + b.x, a.y + b.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D operator -(FEVector2D a, FEVector2D b)
        {
            return new FEVector2D(a.x - b.x, a.y - b.y);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D operator *(FEVector2D v, FEFixed scale)
        {
            return new FEVector2D(v.x * scale, v.y * scale);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D operator *(FEFixed scalar, FEVector2D v)
        {
            return v * scalar;
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D operator /(FEVector2D v, FEFixed scale)
        {
            return new FEVector2D(v.x / scale, v.y / scale);
        }


        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D operator *(FEVector2D v, int scalar)
        {
            return new FEVector2D(v.x * scalar, v.y * scalar);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D operator *(int scalar, FEVector2D v)
        {
            return new FEVector2D(v.x * scalar, v.y * scalar);
        }



        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D operator /(FEVector2D v, int scalar)
        {
            return new FEVector2D(v.x / scalar, v.y / scalar);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D operator -(FEVector2D vector)
        {
            return new FEVector2D(-vector.x, -vector.y);
        }
        
        /// <summary>
        /// 内积
        /// </summary>
        /// <param name="a">FEVector2D</param>
        /// <param name="b">FEVector2D</param>
        /// <returns>FEFixed</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEFixed operator *(FEVector2D a, FEVector2D b)
        {
            return a.x * b.x + a.y * b.y;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static explicit operator FEVector2D(FEVector3D v)
        {
            return new FEVector2D(v);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static explicit operator FEVector3D(FEVector2D v)
        {
            // The FEVector3D constructor sets z to zero.
            return new FEVector3D(v);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D Scale(FEVector2D v, FEVector2D scale)
        {
            return new FEVector2D(v.x * scale.x, v.y * scale.y);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEFixed Angle(FEVector2D a, FEVector2D b)
        {
            // Both vectors get z = 0, so the result is the unsigned angle in [0, π] from Acos, and
            // a zero vector gives 0.
            return FEVector3D.AngleBetween((FEVector3D)a, (FEVector3D)b);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static FEVector2D Project(FEVector2D x, FEVector2D y)
        {
            // Scales y by (x·y)/|y|², so y must be nonzero because its squared length is the
            // divisor. Example: x = (2, 3) and y = (1, 0) give (2, 0).
            return y * (x.Dot(y) / y.sqrMagnitude);
        }
    }
