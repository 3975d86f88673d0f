// Stand-in for the Cua VM's entry points: the script assembly (the dll of the hot-update package) is
// loaded as a .NET assembly and its types and methods are found by name through reflection.
namespace VM
{
    using System;
    using System.Reflection;

    public static class CuaEntry
    {
        /// <summary>
        /// How the scripts run; both load the assembly through reflection here.
        /// </summary>
        public enum AssemblyType
        {
            Interpret = 0,
            Native = 1,
        }

        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static Env env { get; private set; }

        /// <summary>
        /// Loads the script assembly; later lookups search it first.
        /// </summary>
        public static Env Load(AssemblyType type, byte[] assembly)
        {
            return env = new Env(Assembly.Load(assembly));
        }

        /// <summary>
        /// The script type of that full name, or null (also when no script assembly is loaded).
        /// </summary>
        public static object GetType(string name)
        {
            if (env == null) return null;
            var type = env.script.GetType(name);
            return type == null ? null : env.GetType(type);
        }

        public static object CtorInvoke(object type)
        {
            var cua = (CuaType)type;
            return new CuaInstance(cua, Activator.CreateInstance(cua.type, true));
        }

        /// <summary>
        /// The method of that name whose parameters are exactly types.args, or null; explicit
        /// interface members are found by their qualified name ("Ns.IFace.Method").
        /// </summary>
        public static IMethod CuaMethod(IType type, string name, MethodTypes types)
        {
            var args = Array.ConvertAll(types.args ?? Helper.NullTypes, it => it.type);
            for (var t = type.type; t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, Members | BindingFlags.DeclaredOnly, null, args, null);
                if (m != null) return new SysMethod(m);
            }
            return null;
        }

        public static object GetMethod(object type, string name, Type[] types)
        {
            var m = ((IType)type).type.GetMethod(name, Members, null, types ?? Type.EmptyTypes, null);
            return m == null ? null : new SysMethod(m);
        }

        public static object Invoke(object method, object self, object[] args)
        {
            return ((CuaType)((CuaInstance)self).type).env.Call((IMethod)method, self, args);
        }

        /// <summary>
        /// Calls the method of that name taking as many arguments as args holds; a script without it
        /// is logged as a warning and gives null.
        /// </summary>
        public static object CarefullyCall(object type, string name, object self, object[] args)
        {
            args = args ?? Helper.NullObjs;
            foreach (var m in ((IType)type).type.GetMethods(Members))
            {
                if (m.Name == name && m.GetParameters().Length == args.Length)
                    return ((IType)type).env.Call(new SysMethod(m), self, args);
            }
            Util.Logger.Instance.Warn("no script method " + type + "." + name);
            return null;
        }
    }
}
