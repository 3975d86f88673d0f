/*
 * A tagged value slot that holds one int, long, float, double or object reference, along with a
 * type word whose top byte names the category and whose low 24 bits hold a finer subtype code. The
 * setters write the matching field and the type word together. GetValue reads the type word to box
 * the stored field back as the exact primitive or object. The comparison operators and the *_Un
 * helpers only compare two slots of the same category and return false otherwise. For Object
 * slots, GetValue and Clone hand out a memberwise copy unless the slot was marked as a boxed value
 * with subtype 15.
 */
using System;

namespace VM
{
    struct StackObject
    {
        /// <summary>
        /// Each category constant is a multiple of 1 &lt;&lt; 24, so it only sets bits 24 and up
        /// and leaves the low 24 bits free for the subtype code that the setters OR in.
        /// </summary>
        public const uint Integer = 0x1000000;
        public const uint Long = 0x2000000;
        public const uint Float = 0x3000000;
        public const uint Double = 0x4000000;
        public const uint Object = 0x5000000;

        /// <summary>
        /// The four payload fields and o are separate and do not overlap. A setter writes only its
        /// own field, so the others keep stale data, and readers must pick the field by VT.
        /// </summary>
        internal int I;
        internal long L;
        internal float F;
        internal double D;
        object o;

        /// <summary>
        /// Low 24 bits: 1 bool, 2 byte, 3 sbyte, 4 char, 5 short, 6 ushort, 7 int, 8 uint, 9 long,
        /// 10 ulong, 11 float, 12 double, 15 boxed object. A value of 0 (a default struct) matches
        /// no category.
        /// </summary>
        uint m_valueType;
        public uint VT
        {
            get
            {
                // Masking with 0xFF000000 drops the subtype. For example, a slot set from a byte
                // holds 0x1000002, and VT yields 0x1000000, which equals Integer.
                return m_valueType & 0xFF000000;
            }
        }

        public override string ToString()
        {
            switch (VT)
            {
                case Integer:
                    return I.GetType().ToString() + " : " + I.ToString();
                case Long:
                    return L.GetType().ToString() + " : " + L.ToString();
                case Float:
                    return F.GetType().ToString() + " : " + F.ToString();
                case Double:
                    return D.GetType().ToString() + " : " + D.ToString();
                case Object:
                    // For objects the category is printed as a number, so the prefix is 83886080
                    // rather than a type name.
                    return VT.ToString() + " : " + (o != null ? o.ToString() : "null");
            }

            // This is reached only when VT matches no category, for instance on a default struct,
            // where it returns "0".
            return VT.ToString();
        }

        /// <summary>
        /// The test order matters, because the final else catches Object while every other VT,
        /// including an unset 0, falls through to the I != 0 test. A default struct therefore
        /// counts as false.
        /// </summary>
        internal bool _CheckBRTrue()
        {
            if (VT == Long)
                return L != 0;
            if (VT == Float)
                return F != 0;
            if (VT == Double)
                return D != 0;
            if (VT != Object)
                return I != 0;
            else
                return o != null;
        }

        public object GetValue(bool asRef = false)
        {
            // The subtype picks the exact CLR type to box. For example, a slot set with
            // SetIV((ushort)65535) stores I = 65535 with subtype 6 and returns a boxed ushort
            // rather than an int.
            uint type = m_valueType & 0x00FFFFFF;
            switch (VT)
            {
                case Integer:
                    {
                        switch (type)
                        {
                            case 1:
                                return I != 0;
                            case 2:
                                return (byte)I;
                            case 3:
                                return (sbyte)I;
                            case 4:
                                return (char)I;
                            case 5:
                                return (short)I;
                            case 6:
                                return (ushort)I;
                            case 7:
                                return I;
                            case 8:
                                return (uint)I;
                            default:
                                // Subtype 0 is reached for enums stored by SetValue, so the enum
                                // comes back as a plain boxed int and loses its enum type.
                                return I;
                        }
                    }
                case Long:
                    switch(type)
                    {
                        case 9:
                            return L;
                        case 10:
                            return (ulong)L;
                        default:
                            return L;
                    }
                case Float:
                    return F;
                case Double:
                    return D;
                case Object:
                    // Unless asRef is set or the slot was stored by SetBoxedValue, callers receive
                    // a memberwise copy, so changes they make do not reach the stored instance.
                    if (asRef || type == 15)
                        return o;
                    else
                        return Helper.PerformMemberwiseClone( o );
            }

            return null;
        }

        public void SetIV(bool value)
        {
            m_valueType = Integer | 1;
            I = value ? 1 : 0;
        }
        public void SetIV(byte value)
        {
            m_valueType = Integer | 2;
            I = unchecked((int)value);
        }
        public void SetIV(sbyte value)
        {
            m_valueType = Integer | 3;
            I = unchecked((int)value);
        }
        public void SetIV(short value)
        {
            m_valueType = Integer | 5;
            I = unchecked((int)value);
        }
        public void SetIV(ushort value)
        {
            m_valueType = Integer | 6;
            I = unchecked((int)value);
        }
        public void SetIV(char value)
        {
            m_valueType = Integer | 4;
            I = unchecked((int)value);
        }
        public void SetIV(int value)
        {
            m_valueType = Integer | 7;
            I = unchecked((int)value);
        }
        public void SetIV(uint value)
        {
            m_valueType = Integer | 8;
            // A uint above int.MaxValue wraps into a negative I. For example, 4294967295 is stored
            // as -1, and the *_Un comparisons cast it back to uint.
            I = unchecked((int)value);
        }

        public void SetLV(long value)
        {
            m_valueType = Long | 9;
            L = value;
        }

        public void SetLV(ulong value)
        {
            m_valueType = Long | 10;
            // A ulong above long.MaxValue is kept as its two's-complement long bits. GetValue's
            // (ulong) cast restores the original value.
            L = unchecked((long)value);
        }

        public void SetFV(float value)
        {
            m_valueType = Float | 11;
            F = value;
        }

        public void SetDV(double value)
        {
            m_valueType = Double | 12;
            D = value;
        }

        /// <summary>
        /// Boxed primitives are routed to the typed setters so their subtype is kept. Enums become
        /// bare Integer slots, and every other non-null value is stored by reference as an Object
        /// with subtype 0.
        /// </summary>
        public void SetValue(object value)
        {
            if(value==null)
            {
                // A null is stored as an Object with subtype 0, not 15, so GetValue without asRef
                // still takes the copying branch.
                m_valueType = Object;
                o = value;
                return;
            }
            var t = value.GetType();
            if(t.IsPrimitive)
            {
                switch (Helper.GetPrimitiveCode(t))
                {
                    case 1:
                        SetIV((bool)value);
                        break;
                    case 2:
                        SetIV((byte)value);
                        break;
                    case 3:
                        SetIV((sbyte)value);
                        break;
                    case 5:
                        SetIV((short)value);
                        break;
                    case 6:
                        SetIV((ushort)value);
                        break;
                    case 4:
                        SetIV((char)value);
                        break;
                    case 7:
                        SetIV((int)value);
                        break;
                    case 8:
                        SetIV((uint)value);
                        break;
                    case 9:
                        SetLV((long)value);
                        break;
                    case 10:
                        SetLV((ulong)value);
                        break;
                    case 11:
                        SetFV((float)value);
                        break;
                    case 12:
                        SetDV((double)value);
                        break;
                    default:
                        // Any primitive type whose code is not listed here throws. The slot is
                        // left unchanged, because the throw comes before any field is written.
                        throw new NotImplementedException();
                }
            }
            else if(t.IsEnum)
            {
                m_valueType = Integer;
                // Convert.ToInt32 throws OverflowException for enum values outside the int range,
                // such as a ulong-based enum member above int.MaxValue.
                I = Convert.ToInt32(value);
            }
            else
            {
                m_valueType = Object;
                o = value;
            }
        }

        public void SetBoxIV(int value, Type t)
        {
            I = value;
            // The subtype comes from t, so the stored int is narrowed on read. For example, value
            // 300 with a byte type reads back from GetValue as (byte)300 = 44.
            m_valueType = Integer | Helper.GetPrimitiveCode(t);
        }

        public void SetBoxLV(long value, Type t)
        {
            L = value;
            m_valueType = Long | Helper.GetPrimitiveCode(t);
        }

        /// <summary>
        /// The type argument is ignored, and the subtype is always 11.
        /// </summary>
        public void SetBoxFV(float value, Type type)
        {
            F = value;
            m_valueType = Float | 11;
        }

        public void SetBoxDV(double value, Type type)
        {
            D = value;
            m_valueType = Double | 12;
        }

        /// <summary>
        /// Subtype 15 makes GetValue return o itself instead of a copy.
        /// </summary>
        public void SetBoxedValue(object value)
        {
            o = value;
            m_valueType = Object | 15;
        }

        /// <summary>
        /// Non-object slots copy by plain struct assignment. Object slots get their reference
        /// replaced through GetValue(), which gives a memberwise copy unless the subtype is 15.
        /// </summary>
        public StackObject Clone()
        {
            if (VT == Object)
            {
                var copy = this;
                copy.o = GetValue();
                return copy;
            }
            else
                return this;
        }

        /// <summary>
        /// Slots of different categories are never equal, so an Integer 1 and a Long 1 compare
        /// false. Only the field for the shared category is compared, so stale fields do not
        /// matter. Objects compare by reference, and a float or double NaN is never equal to
        /// itself.
        /// </summary>
        public static bool operator ==(StackObject x, StackObject y)
        {
            if (x.VT == y.VT)
            {
                switch(x.VT)
                {
                    case Integer:
                        return x.I == y.I;
                    case Long:
                        return x.L == y.L;
                    case Float:
                        return x.F == y.F; 
                    case Double:
                        return x.D == y.D;
                    case Object:
                        return x.o == y.o;
                }
            }
            return false;
        }

        public static bool operator !=(StackObject x, StackObject y)
        {
            return !(x == y);
        }

        public override bool Equals(object obj)
        {
            if (obj is StackObject)
                return this == (StackObject)obj;
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The comparisons are signed and ordered: stored uint -1 &gt; 1 is false, and any
        /// comparison involving NaN is false. Mismatched categories return false, and Object slots
        /// throw.
        /// </summary>
        public static bool  operator >(StackObject x, StackObject y)
        {
            if (x.VT == y.VT)
            {
                switch (x.VT)
                {
                    case Integer:
                        return x.I > y.I;
                    case Long:
                        return x.L > y.L;
                    case Float:
                        return x.F > y.F;
                    case Double:
                        return x.D > y.D;
                    default:
                        throw new NotImplementedException();
                }
            }
            return false;
        }
        public static bool operator <(StackObject x, StackObject y)
        {
            if (x.VT == y.VT)
            {
                switch (x.VT)
                {
                    case Integer:
                        return x.I < y.I;
                    case Long:
                        return x.L < y.L;
                    case Float:
                        return x.F < y.F;
                    case Double:
                        return x.D < y.D;
                    default:
                        throw new NotImplementedException();
                }
            }
            return false;
        }
        public static bool operator >=(StackObject x, StackObject y)
        {
            if (x.VT == y.VT)
            {
                switch (x.VT)
                {
                    case Integer:
                        return x.I >= y.I;
                    case Long:
                        return x.L >= y.L;
                    case Float:
                        return x.F >= y.F;
                    case Double:
                        return x.D >= y.D;
                    default:
                        throw new NotImplementedException();
                }
            }
            return false;
        }
        public static bool operator <=(StackObject x, StackObject y)
        {
            if (x.VT == y.VT)
            {
                switch (x.VT)
                {
                    case Integer:
                        return x.I <= y.I;
                    case Long:
                        return x.L <= y.L;
                    case Float:
                        return x.F <= y.F;
                    case Double:
                        return x.D <= y.D;
                    default:
                        throw new NotImplementedException();
                }
            }
            return false;
        }

        /// <summary>
        /// The integers are compared as unsigned. For example, a stored I = -1 becomes 4294967295,
        /// which exceeds 1, so this returns true where &gt; would return false. The float branches
        /// negate the opposite test, so NaN on either side yields true.
        /// </summary>
        public static bool Bgt_Un(StackObject x, StackObject y)
        {

            if (x.VT == y.VT)
            {
                switch (x.VT)
                {
                    case Integer:
                        return (uint)x.I > (uint)y.I;
                    case Long:
                        return (ulong)x.L > (ulong)y.L;
                    case Float:
                        return !(x.F <= y.F);
                    case Double:
                        return !(x.D <= y.D);
                    case Object:
                        // For objects the result depends only on x being non-null, and y is not
                        // read.
                        return x.o!=null;
                }
            }
            return false;
        }


        public static bool Bge_Un(StackObject x, StackObject y)
        {

            if (x.VT == y.VT)
            {
                switch (x.VT)
                {
                    case Integer:
                        return (uint)x.I >= (uint)y.I;
                    case Long:
                        return (ulong)x.L >= (ulong)y.L;
                    case Float:
                        // Written as !(x < y) so that a NaN operand gives true. For example, NaN
                        // against 1.0 makes x < y false and returns true.
                        return !(x.F < y.F);
                    case Double:
                        return !(x.D < y.D);
                    default:
                        throw new NotImplementedException();
                }
            }
            return false;
        }

        public static bool Blt_Un(StackObject x, StackObject y)
        {

            if (x.VT == y.VT)
            {
                switch (x.VT)
                {
                    case Integer:
                        return (uint)x.I < (uint)y.I;
                    case Long:
                        return (ulong)x.L < (ulong)y.L;
                    case Float:
                        // With x = 1.0f and y = NaN, x >= y is false, so this returns true.
                        // Integers use the same uint reinterpretation as Bgt_Un.
                        return !(x.F >= y.F);
                    case Double:
                        return !(x.D >= y.D);
                    default:
                        throw new NotImplementedException();
                }
            }
            return false;
        }

        public static bool Ble_Un(StackObject x, StackObject y)
        {
            if (x.VT == y.VT)
            {
                switch (x.VT)
                {
                    case Integer:
                        return (uint)x.I <= (uint)y.I;
                    case Long:
                        return (ulong)x.L <= (ulong)y.L;
                    case Float:
                        // The float branches again negate the strict opposite, so an unordered
                        // pair counts as less-or-equal. A category mismatch still returns false,
                        // and Object slots throw.
                        return !(x.F > y.F);
                    case Double:
                        return !(x.D > y.D);
                    default:
                        throw new NotImplementedException();
                }
            }
            return false;
        }
    }
}
