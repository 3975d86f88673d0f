/*
 * Implements a signed 64-bit fixed-point number with 16 fractional bits, so a raw value of 65536
 * is 1.0. Around that value it provides comparison, arithmetic, rounding, square root and
 * table-driven trigonometry. Arithmetic works on the raw long without overflow checks. The mixed
 * FEFixed/int +, - and comparisons scale the int by 65536, while *, / and % apply the int to the
 * raw value directly. Angles are in degrees, with 360 degrees held as 360 << 16. The static sin,
 * asin and atan tables are filled only by __Init, which must run before any trigonometric call.
 */
using System;
using Util;

/**********************************************************************
* 定点数
*/
public struct FEFixed : IComparable<FEFixed>
{
    public const int B16 = 16;
    public const long __ONE = (1 << B16);
    const long __BINV = 1L << (B16 * 2);
    const long __HALF = 1 << (B16 - 1);

    const int _PI = 205887;
    const int _2PI = 411774;

    public static FEFixed Deg2Rad = FEFixed.InnerNew(1143);
    public static FEFixed Rad2Deg = FEFixed.New(180 * __ONE, _PI);
    public static FEFixed PI = FEFixed.InnerNew(_PI);
    public static FEFixed TWO_PI = FEFixed.InnerNew(_2PI);

    public static readonly FEFixed MaxValue = InnerNew(9223372036854775806);
    public static readonly FEFixed MinValue = InnerNew(-9223372036854775806);
    public static readonly FEFixed PositiveInfinity = InnerNew(9223372036854775807);
    public static readonly FEFixed NegativeInfinity = InnerNew(-9223372036854775807);
    public static readonly FEFixed NaN = InnerNew(-9223372036854775808);

    public static readonly FEFixed Epsilon = FEFixed.InnerNew(1);
    public static readonly FEFixed Zero = FEFixed.InnerNew(0);
    public static readonly FEFixed One = FEFixed.InnerNew(__ONE);
    public static readonly FEFixed Neg = FEFixed.InnerNew(-__ONE);
    public static readonly FEFixed Th1 = FEFixed.InnerNew(6553);
    public static readonly FEFixed Th2 = FEFixed.InnerNew(655);
    public static readonly FEFixed Th3 = FEFixed.InnerNew(65);
    public static readonly FEFixed Th4 = FEFixed.InnerNew(6);

    /// <summary>
    /// Builds a fixed value from an integer count of ten-thousandths: v = 15000 gives (15000
    /// &lt;&lt; 16) / 10000 = 98304, which is 1.5.
    /// </summary>
    public struct DIMI
    {
        public const int C = 10000;

        public long v;

        public static implicit operator FEFixed(DIMI v)
        {
            return new FEFixed(v.v, C);
        }

        public static FEFixed InnerNew(long v)
        {
            return new FEFixed(v, C);
        }
    }

    /// <summary>
    /// Reads 4097 sine entries, 4097 arcsine entries and 1024 arctangent entries as Int64 values,
    /// in that order. The static tables are assigned only after every read has succeeded, so a
    /// failing stream leaves any earlier tables in place.
    /// </summary>
    public static void __Init(IStream os)
    {
        // The extra entry at the end lets RealLerpSin read index + 1 when index is 4095.
        long[] sinTable = new long[1024 * 4 + 1];
        long[] asinTable = new long[2048 * 2 + 1];
        long[] atanTable = new long[1024];

        for (int i = 0; i <= 1024 * 4; ++i)
        {
            sinTable[i] = os.ReadInt64();
        }

        for (int i = 0; i <= 2048 * 2; ++i)
        {
            asinTable[i] = os.ReadInt64();
        }

        for (int i = 0; i < 1024; ++i)
        {
            atanTable[i] = os.ReadInt64();
        }

        sin = sinTable;
        asin = asinTable;
        atan = atanTable;
    }

    public static long[] sin;
    public static long[] asin;
    public static long[] atan;

    /// <summary>
    /// Raw value scaled by 65536; every operator and conversion works on this field.
    /// </summary>
    long value;

    public static FEFixed InnerNew(long v)
    {
        FEFixed ret;
        ret.value = v;
        return ret;
    }

    /// <summary>
    /// The result is the ratio of the first argument to the second: New(3, 2) gives (3 &lt;&lt; 16)
    /// / 2 = 98304, i.e. 1.5.
    /// </summary>
    public static FEFixed New(long denominator, long fraction)
    {
        FEFixed ret;
        ret.value = (denominator << B16) / fraction;
        return ret;
    }

    public long Inner()
    {
        return value;
    }

    const int TP360 = 360 * 1024 * 64;
    const int TP90 = TP360 / 4;
    public const int TB12 = 12;

    /// <summary>
    /// Scales a whole number: new FEFixed(3) holds 196608. Magnitudes above about 2^47 overflow the
    /// shift.
    /// </summary>
    public FEFixed(long v)
    {
        this.value = v << B16;
    }

    public FEFixed(long denominator, long fraction)
    {
        this.value = (denominator << B16) / fraction;
    }

    public override bool Equals(object obj)
    {
        if (obj is FEFixed)
        {
            return value == ((FEFixed)obj).value;
        }

        return false;
    }

    public override int GetHashCode()
    {
        // Only the low 32 bits of the raw value are used, so values that differ by a multiple of
        // 2^32 raw share a hash.
        return (int)value;
    }


    public bool IsZero { get { return this.value == 0; } }
    public bool IsPositive { get { return this.value > 0; } }
    public bool IsNegative { get { return this.value < 0; } }
    public bool IsClamp01 { get { return this.value >= 0 && this.value <= __ONE; } }

    public static bool operator ==(FEFixed x, FEFixed y)
    {
        return x.value == y.value;
    }

    public static bool operator !=(FEFixed x, FEFixed y)
    {
        return x.value != y.value;
    }

    public static bool operator >(FEFixed x, FEFixed y)
    {
        return x.value > y.value;
    }

    public static bool operator <(FEFixed x, FEFixed y)
    {
        return x.value < y.value;
    }

    public static bool operator >=(FEFixed x, FEFixed y)
    {
        return x.value >= y.value;
    }

    public static bool operator <=(FEFixed x, FEFixed y)
    {
        return x.value <= y.value;
    }

    public static bool operator ==(FEFixed x, int y)
    {
        return x.value == y * __ONE;
    }

    public static bool operator !=(FEFixed x, int y)
    {
        return x.value != y * __ONE;
    }

    public static bool operator >(FEFixed x, int y)
    {
        return x.value > y * __ONE;
    }

    public static bool operator <(FEFixed x, int y)
    {
        return x.value < y * __ONE;
    }

    public static bool operator >=(FEFixed x, int y)
    {
        return x.value >= y * __ONE;
    }

    public static bool operator <=(FEFixed x, int y)
    {
        return x.value <= y * __ONE;
    }

    public static FEFixed operator +(FEFixed x, FEFixed y)
    {
        return InnerNew(x.value + y.value);
    }

    public static FEFixed operator -(FEFixed x, FEFixed y)
    {
        return InnerNew(x.value - y.value);
    }

    /// <summary>
    /// The raw product is formed before dividing by 65536, so it must fit in a long; operands near
    /// 46341 in magnitude already overflow it. The division truncates toward zero.
    /// </summary>
    public static FEFixed operator *(FEFixed x, FEFixed y)
    {
        return InnerNew((x.value * y.value) / __ONE);
    }

    public static FEFixed operator /(FEFixed x, FEFixed y)
    {
        // The dividend is shifted left 16 bits first to keep the fraction. A zero divisor throws
        // DivideByZeroException, and a dividend above about 2^31 overflows the shift.
        return InnerNew((x.value << B16) / y.value);
    }

    public static FEFixed operator +(FEFixed x, int y)
    {
        return InnerNew(x.value + (y * __ONE));

    }

    public static FEFixed operator -(FEFixed x, int y)
    {
        return InnerNew(x.value - (y * __ONE));
    }

    public static FEFixed operator *(FEFixed x, int y)
    {
        return InnerNew(x.value * y);

    }

    public static FEFixed operator /(FEFixed x, int y)
    {
        return InnerNew(x.value / y);
    }

    public static FEFixed operator %(FEFixed x, int y)
    {
        // The remainder is taken on the raw value, so y is not scaled by 65536 here.
        return InnerNew(x.value % y);
    }

    public static FEFixed operator +(FEFixed value)
    {
        return value;
    }

    public static FEFixed operator -(FEFixed value)
    {
        return InnerNew(-value.value);
    }

    public static implicit operator FEFixed(int v)
    {
        return new FEFixed(v);
    }

    public static explicit operator int(FEFixed v)
    {
        // Truncates toward zero: -1.5 becomes -1.
        return (int)(v.value / __ONE);
    }

    public static explicit operator FEFixed(float v)
    {
        // Rounds half away from zero: 0.3f becomes 19660.8 raw and is stored as 19661.
        float f = v * __ONE;

        return InnerNew(f > 0 ? (long)(f + 0.5f) : (long)(f - 0.5f));
    }

    public static implicit operator float(FEFixed v)
    {
        return v.value * 1.0f / __ONE;
    }

    public int CompareTo(FEFixed other)
    {
        return value.CompareTo(other.value);
    }

    public FEFixed Sqrt()
    {
        if (value == 0)
            return FEFixed.Zero;
        // Below 2^47 the raw value can be shifted left 16 bits safely, and the root of v << 16 is
        // then the fixed-point root. For example, 4.0 is 262144; shifted it gives 2^34, whose root
        // 2^17 = 131072 is 2.0. Larger values take the integer root first and shift by 8, losing
        // low bits. Negative values throw from IntSqrt.
        if (value < 140737488355327L)
            return InnerNew(IntSqrt(value << B16));
        return InnerNew(IntSqrt(value) << 8);
    }

    public FEFixed Inverse()
    {
        // 2^32 divided by the raw value gives the reciprocal in fixed point: 2.0 (131072) yields
        // 32768, which is 0.5. Zero throws DivideByZeroException.
        return InnerNew(__BINV / value);
    }

    public int RoundToInt()
    {
        // Adds half away from zero and then truncates toward zero. For -1.5 (-98304), subtracting
        // 32768 gives -131072, which divides to -2.
        return (int)((value + (value > 0 ? __HALF : -__HALF)) / (__ONE));
    }

    public int CeilToInt()
    {
        // The arithmetic shift floors, so -1.5 gives -2 and then -1.
        return (int)(value >> B16) + ((value % __ONE == 0) ? 0 : 1);
    }

    public int FloorToInt()
    {
        // The arithmetic shift floors, so -1.5 gives -2.
        return (int)(value >> B16);
    }

    public static int Round(FEFixed value)
    {
        return value.RoundToInt();
    }

    public FEFixed abs
    {
        get
        {
            return InnerNew(value > 0 ? value : -value);
        }
    }

    public static FEFixed Sqrt(FEFixed value)
    {
        return value.Sqrt();
    }

    public static FEFixed Inverse(FEFixed value)
    {
        return value.Inverse();
    }

    public static int RoundToInt(FEFixed value)
    {
        return (int)((value.value + (value.value > 0 ? __HALF : -__HALF)) / (__ONE));
    }

    public static int CeilToInt(FEFixed value)
    {
        return value.CeilToInt();
    }

    public static int FloorToInt(FEFixed value)
    {
        return value.FloorToInt();
    }

    public static FEFixed Abs(FEFixed value)
    {
        return InnerNew(value.value > 0 ? value.value : -value.value);
    }

    /// <summary>
    /// Returns the floor of the square root. The double estimate is rounded and raised by one, then
    /// lowered until r * r no longer exceeds x, which absorbs rounding error in Math.Sqrt.
    /// </summary>
    static long IntSqrt(long x)
    {
        if (x < 0)
        {
            throw new Exception("Invalid data");
        }
        if (x == 0) return 0;
        if (x < 4) return 1;

        double s = Math.Sqrt(x);
        long r = (long)(Math.Round(s)) + 1;

        while (r * r > x)
        {
            r--;
        }

        return r;
    }

    /// <summary>
    /// Interpolates linearly between sine table entries. The angle is reduced modulo 360 degrees
    /// and mapped onto 4096 steps of 5760 raw units each, so 90 degrees (5898240) gives index 1024
    /// with no remainder. Negative angles use sin(-a) = -sin(a).
    /// </summary>
    static long RealLerpSin(long inner)
    {
        if (inner >= 0)
        {
            inner %= TP360;
            long index = (inner << TB12) / TP360;
            long next = index + 1;
            long step = TP360 >> TB12;
            return sin[index] + (sin[next] - sin[index]) * (inner - index * step) / step;
        }
        return -(RealLerpSin(-inner));
    }

    /// <summary>
    /// Works like RealLerpSin but takes the entry at the lower step without interpolating.
    /// </summary>
    static long FastSin(long inner)
    {
        if (inner >= 0)
        {
            inner %= TP360;
            return sin[(inner << TB12) / TP360];
        }
        return -(FastSin(-inner));
    }


    /// <summary>
    /// Returns sin(angle)
    /// </summary>
    public static FEFixed RealSin(FEFixed angle)
    {
        return InnerNew(RealLerpSin(angle.value));
    }

    /// <summary>
    /// Returns cos(angle)
    /// </summary>
    public static FEFixed RealCos(FEFixed angle)
    {
        // Cosine is computed as sine shifted forward by 90 degrees.
        return InnerNew(RealLerpSin(angle.value + TP90));
    }

    /// <summary>
    /// Returns tan(angle)
    /// </summary>
    public static FEFixed RealTan(FEFixed angle)
    {
        // The sine is shifted 16 bits before dividing by the cosine, so the quotient stays in
        // fixed point.
        return InnerNew(
            (RealLerpSin(angle.value) << B16) /
            RealLerpSin(angle.value + TP90)
            );
    }

    /// <summary>
    /// Returns sin(angle)
    /// </summary>
    public static FEFixed Sin(FEFixed angle)
    {
        return InnerNew(FastSin(angle.value));
    }

    /// <summary>
    /// Returns cos(angle)
    /// </summary>
    public static FEFixed Cos(FEFixed angle)
    {
        return InnerNew(FastSin(angle.value + TP90));
    }

    /// <summary>
    /// Returns tan(angle)
    /// </summary>
    public static FEFixed Tan(FEFixed angle)
    {
        return InnerNew(
            (FastSin(angle.value) << B16) /
            FastSin(angle.value + TP90)
            );
    }

    static long FastASin(long inner)
    {
        // Maps a value in -1..1 to a table index in 0..4096. Adding one gives 0..2.0, and << 11 >>
        // 16 scales that by 2048 / 65536, so 0 lands on index 2048. Values outside -1..1 index
        // outside the table.
        return asin[(inner + __ONE) << 11 >> B16];
    }

    /// <summary>
    /// Returns the angle whose sine is value
    /// </summary>
    public static FEFixed Asin(FEFixed value)
    {
        return InnerNew(FastASin(value.value));
    }

    /// <summary>
    /// Returns the angle whose cosine is value
    /// </summary>
    public static FEFixed Acos(FEFixed value)
    {
        // Acos is 90 degrees minus asin, so the asin table holds angles in the same raw degree
        // units as TP90.
        return InnerNew(TP90 - FastASin(value.value));
    }

    /// <summary>
    /// Returns the angle whose tangent is the quotient of two specified numbers
    /// </summary>
    public static FEFixed Atan2(FEFixed y, FEFixed x)
    {
        // A zero x returns 0, 90 or -90 directly, without consulting the table.
        if (x.IsZero)
        {
            if (y.IsZero)
            {
                return Zero;
            }
            if (y.IsPositive)
                return new FEFixed(90);
            else
                return new FEFixed(-90);
        }

        // The ratio y / x is formed in fixed point and made non-negative, because the quadrant is
        // chosen from the signs afterwards.
        long div = y.Inner() * __ONE / x.Inner();

        if (div < 0)
        {
            div = -div;
        }

        // Ratios beyond the last table entry are treated as 90 degrees, then placed in their
        // quadrant like the others.
        int index = div > atan[atan.Length - 1] ? atan.Length : FEMath.BinaryLastSmaller<long>(div, atan);

        // Turns the table index into degrees at 1024 steps per 90 degrees: index 512 gives 45.
        FEFixed val = new FEFixed(index * 90, 1024);

        // Positive x and positive y keep the angle. Positive x with y not positive gives 360 minus
        // it. Negative x gives 180 minus it for positive y and 180 plus it otherwise.
        if (x.IsPositive)
        {
            if (y.IsPositive)
            {
                return val;
            }
            else
            {
                return 360 - val;
            }
        }
        else
        {
            if (y.IsPositive)
            {
                return 180 - val;
            }
            else
            {
                return 180 + val;
            }
        }
    }

    /// <summary>
    /// Return 1 if greater than zero, return -1 if less than zero, return 0 if is zero.
    /// </summary>
    public static int Sign(FEFixed fp)
    {
        if (fp.value > 0)
            return 1;
        else if (fp.value < 0)
            return -1;
        else
            return 0;
    }

    public override string ToString()
    {
        // Text is produced through float, so large values lose digits.
        return ((float)this).ToString();
    }

    public string ToString(string format)
    {
        return ((float)this).ToString(format);
    }

    public static FEFixed Parse(string s)
    {
        // The text is parsed as the raw value, not as a decimal number: "65536" gives 1.0 and "1"
        // gives Epsilon.
        return FEFixed.InnerNew(long.Parse(s));
    }

    public static FEFixed Lerp(FEFixed from, FEFixed to, FEFixed factor)
    {
        // Blends with weights 1 - factor and factor; a factor outside 0..1 extrapolates beyond the
        // endpoints.
        return from * (One - factor) + to * factor;
    }

    public static FEFixed Clamp01(FEFixed factor)
    {
        if (factor.value < 0)
        {
            return Zero;
        }

        if (factor.value > FEFixed.__ONE)
        {
            return One;
        }

        return factor;
    }

    public static FEFixed MoveTowards(FEFixed from, FEFixed to, FEFixed delta)
    {
        if (to != from)
        {
            // Delta becomes a fraction of the remaining distance: from 0 to 10 with delta 2 gives
            // 0.2 and a result of 2. A negative fraction returns from, a fraction above 1 returns
            // to, and equal endpoints return to.
            delta /= FEFixed.Abs(to - from);
            if (delta < FEFixed.Zero) return from;

            if (delta > FEFixed.One)
            {
                return to;
            }
            else
            {
                return to * delta + from * (FEFixed.One - delta);
            }
        }
        return to;
    }

    public bool AboutZero()
    {
        // Squares the raw value, so this holds only when its magnitude is below 256 raw units,
        // i.e. below 1/256.
        return this.value * this.value < __ONE;
    }

    public bool Range01()
    {
        return this.value >= 0 && this.value <= __ONE;
    }

    public static int Clamp(int input, int min, int max)
    {
        if (input < min)
        {
            return min;
        }
        else if (input > max)
        {
            return max;
        }

        return input;
    }

    public static int Abs(int x)
    {
        return x < 0 ? -x : x;
    }


    public static FEFixed Clamp(FEFixed input, FEFixed min, FEFixed max)
    {
        if (input < min)
        {
            return min;
        }
        else if (input > max)
        {
            return max;
        }

        return input;
    }

    public static bool Approximately(FEFixed x, FEFixed y)
    {
        return Approximately(x, y, Epsilon);
    }

    public static bool Approximately(FEFixed x, FEFixed y, FEFixed tolerance)
    {
        // The comparison is strict, so with the default Epsilon of one raw unit only exactly equal
        // values count as approximately equal.
        return Abs(x - y) < tolerance;
    }
}
