// Stand-in for the Cua VM's helpers that its three first-commit files and the bridges call.
namespace VM
{
    using System;
    using System.Reflection;
    using Mono.Cecil;

    public static class Helper
    {
        /// <summary>
        /// StackObject's integer subtypes; constants, so they serve as switch labels both as
        /// PrimitiveCode.X and as bare numbers.
        /// </summary>
        public static class PrimitiveCode
        {
            public const uint Boolean = 1;
            public const uint Byte = 2;
            public const uint SByte = 3;
            public const uint Char = 4;
            public const uint Int16 = 5;
            public const uint UInt16 = 6;
            public const uint Int32 = 7;
            public const uint UInt32 = 8;
            public const uint Int64 = 9;
            public const uint UInt64 = 10;
            public const uint Single = 11;
            public const uint Double = 12;
        }

        public static readonly IType[] NullTypes = new IType[0];
        public static readonly object[] NullObjs = new object[0];

        /// <summary>
        /// 0 for a type that is not one of the twelve primitives.
        /// </summary>
        public static uint GetPrimitiveCode(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return PrimitiveCode.Boolean;
                case TypeCode.Byte: return PrimitiveCode.Byte;
                case TypeCode.SByte: return PrimitiveCode.SByte;
                case TypeCode.Char: return PrimitiveCode.Char;
                case TypeCode.Int16: return PrimitiveCode.Int16;
                case TypeCode.UInt16: return PrimitiveCode.UInt16;
                case TypeCode.Int32: return PrimitiveCode.Int32;
                case TypeCode.UInt32: return PrimitiveCode.UInt32;
                case TypeCode.Int64: return PrimitiveCode.Int64;
                case TypeCode.UInt64: return PrimitiveCode.UInt64;
                case TypeCode.Single: return PrimitiveCode.Single;
                case TypeCode.Double: return PrimitiveCode.Double;
                default: return 0;
            }
        }

        public static IType[] MakeParameters(Env env, MethodInfo method)
        {
            return Array.ConvertAll(method.GetParameters(), it => env.GetType(it.ParameterType));
        }

        static readonly MethodInfo m_clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// A copy of a boxed struct, so the copy and the slot do not share it; other values as they
        /// are.
        /// </summary>
        public static object PerformMemberwiseClone(object value)
        {
            if (value == null || !value.GetType().IsValueType || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            return m_clone.Invoke(value, null);
        }

        /// <summary>
        /// value as a host value of type: an integer narrowed or turned into the enum or bool the
        /// type is, a script object crossed to the interface the type is.
        /// </summary>
        public static object ToSystemObj(Env env, object value, Type type)
        {
            if (value is CuaInstance) return env.Cross((CuaInstance)value, type);
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, value);
            if (type == typeof(bool)) return Convert.ToInt64(value) != 0;
            if (type.IsPrimitive)
            {
                long l = Convert.ToInt64(value);
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Byte: return unchecked((byte)l);
                    case TypeCode.SByte: return unchecked((sbyte)l);
                    case TypeCode.Char: return unchecked((char)l);
                    case TypeCode.Int16: return unchecked((short)l);
                    case TypeCode.UInt16: return unchecked((ushort)l);
                    case TypeCode.Int32: return unchecked((int)l);
                    case TypeCode.UInt32: return unchecked((uint)l);
                    case TypeCode.UInt64: return unchecked((ulong)l);
                }
                return Convert.ChangeType(l, type);
            }
            return value;
        }

        /// <summary>
        /// Builds the attribute a Cecil custom attribute describes.
        /// </summary>
        public static object Make(Env env, CustomAttribute attribute)
        {
            Func<CustomAttributeArgument, object> value = arg => arg.Value is TypeReference ? env.GetType((TypeReference)arg.Value, null, null).type : arg.Value;
            var type = env.GetType(attribute.AttributeType, null, null).type;
            var ret = Activator.CreateInstance(type, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(attribute.ConstructorArguments, value)));
            foreach (var f in attribute.Fields) type.GetField(f.Name).SetValue(ret, value(f.Argument));
            foreach (var p in attribute.Properties) type.GetProperty(p.Name).SetValue(ret, value(p.Argument));
            return ret;
        }
    }
}
