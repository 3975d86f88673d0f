// Stand-in for the Cua VM's member contracts, as SysField and CuaField implement them.
namespace VM
{
    public interface IMemberInfo
    {
        string name { get; }
        bool isStatic { get; }
        bool isPrivate { get; }
        bool isPublic { get; }
        IType declareType { get; }
        object[] GetCustomAttributes(IType type, bool inherit);
        bool IsDefined(IType type, bool inherit);
    }

    public interface IField : IMemberInfo
    {
        IType fieldType { get; }
        object GetValue(object self);
        void SetValue(object self, object value);
    }

    /// <summary>
    /// Field access without boxing through object.
    /// </summary>
    internal interface IFieldDirectVisit
    {
        StackObject __GetValue(object self);
        void __SetValue(object self, StackObject value);
    }

    /// <summary>
    /// A member copied onto another declaring type.
    /// </summary>
    internal interface IRedirectTypeSpecify<T>
    {
        T Redirect(SysTypeSpecify specify);
    }

    /// <summary>
    /// The value kinds of a StackObject, by the names field access uses.
    /// </summary>
    internal static class ValueTypes
    {
        public const uint Int = StackObject.Integer;
        public const uint Long = StackObject.Long;
        public const uint Float = StackObject.Float;
        public const uint Double = StackObject.Double;
        public const uint Object = StackObject.Object;
    }
}
