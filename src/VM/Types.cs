// Stand-in for the Cua VM's type system: the interpreter core is not in this repository, so script
// types are plain .NET types (see CuaEntry), each wrapped once so that an IType keeps its identity.
namespace VM
{
    using System;

    public interface IType
    {
        Env env { get; }
        Type type { get; }
        bool IsEnum { get; }
        bool IsValueType { get; }
        object InitObj();
    }

    /// <summary>
    /// A host type as the VM sees it.
    /// </summary>
    public class SysTypeSpecify : IType
    {
        readonly Env m_env;
        readonly Type m_type;

        internal SysTypeSpecify(Env env, Type type)
        {
            m_env = env;
            m_type = type;
        }

        public Env env { get { return m_env; } }
        public Type type { get { return m_type; } }
        public bool IsEnum { get { return m_type.IsEnum; } }
        public bool IsValueType { get { return m_type.IsValueType; } }

        /// <summary>
        /// The zero value of a value type, null for the rest.
        /// </summary>
        public object InitObj()
        {
            return m_type.IsValueType ? Activator.CreateInstance(m_type) : null;
        }

        public override string ToString()
        {
            return m_type.FullName;
        }
    }

    /// <summary>
    /// A type of the script assembly.
    /// </summary>
    public class CuaType : SysTypeSpecify
    {
        internal CuaType(Env env, Type type) : base(env, type)
        {
            gargs = Array.ConvertAll(type.GetGenericArguments(), env.GetType);
            staticInstance = new CuaInstance(this, null);
        }

        public IType[] gargs { get; private set; }

        /// <summary>
        /// Holds no slots: a script type's static fields live on its .NET type.
        /// </summary>
        public CuaInstance staticInstance { get; private set; }
    }

    /// <summary>
    /// A method found by name; opaque to its callers.
    /// </summary>
    public interface IMethod
    {
    }

    internal class SysMethod : IMethod
    {
        internal readonly System.Reflection.MethodBase method;

        internal SysMethod(System.Reflection.MethodBase method)
        {
            this.method = method;
        }
    }

    /// <summary>
    /// The signature a method is looked up by.
    /// </summary>
    public class MethodTypes
    {
        public IType returnType;
        public IType[] args;
        public IType[] gargs;
    }
}
