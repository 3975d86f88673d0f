// Stand-in for the Cua VM's environment: instead of interpreting IL it calls .NET reflection on the
// loaded script assembly. Types are wrapped once each, bridges are registered per host interface.
namespace VM
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Mono.Cecil;

    public class Env
    {
        static readonly Dictionary<Type, Type> m_crossers = new Dictionary<Type, Type>();
        readonly Dictionary<Type, IType> m_types = new Dictionary<Type, IType>();
        readonly Assembly m_script;

        internal Env(Assembly script)
        {
            m_script = script;
        }

        internal Assembly script { get { return m_script; } }

        /// <summary>
        /// Names the host class that presents a script object as iface.
        /// </summary>
        public static void RegCrosser(Type iface, Type bridge)
        {
            m_crossers[iface] = bridge;
        }

        /// <summary>
        /// A null method, as bridges hold for a member the script lacks, does nothing and gives
        /// null; so do null args.
        /// </summary>
        public object Call(IMethod method, object self, params object[] args)
        {
            if (method == null) return null;
            var m = ((SysMethod)method).method;
            if (self is CuaInstance) self = ((CuaInstance)self).sysObj;
            return m.Invoke(self, BindingFlags.DoNotWrapExceptions, null, args ?? Helper.NullObjs, null);
        }

        public IType GetType(Type type)
        {
            if (type == null) return null;
            IType ret;
            if (!m_types.TryGetValue(type, out ret))
            {
                ret = type.Assembly == m_script ? new CuaType(this, type) : new SysTypeSpecify(this, type);
                m_types.Add(type, ret);
            }
            return ret;
        }

        /// <summary>
        /// Resolves a Cecil type reference by name over the script and the host assemblies; a
        /// generic parameter takes the matching entry of gargs or mgargs.
        /// </summary>
        public IType GetType(TypeReference type, IType[] gargs, IType[] mgargs)
        {
            var gp = type as GenericParameter;
            if (gp != null)
                return (gp.Type == GenericParameterType.Method ? mgargs : gargs)[gp.Position];
            if (type.IsArray)
                return GetType(GetType(((ArrayType)type).ElementType, gargs, mgargs).type.MakeArrayType());
            var gi = type as GenericInstanceType;
            if (gi != null)
            {
                var args = new Type[gi.GenericArguments.Count];
                for (int i = 0; i < args.Length; ++i) args[i] = GetType(gi.GenericArguments[i], gargs, mgargs).type;
                return GetType(GetType(gi.ElementType, gargs, mgargs).type.MakeGenericType(args));
            }
            string name = type.FullName.Replace('/', '+');
            Type found = m_script != null ? m_script.GetType(name) : null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (found != null) break;
                found = assembly.GetType(name);
            }
            return GetType(found);
        }

        public IType GetFieldType(FieldDefinition field, CuaType declare)
        {
            return GetType(field.FieldType, declare.gargs, null);
        }

        /// <summary>
        /// The script object as type: itself when it already is one, else through the bridge
        /// registered for type, else the object unwrapped.
        /// </summary>
        internal object Cross(CuaInstance inst, Type type)
        {
            if (type.IsInstanceOfType(inst)) return inst;
            Type bridge;
            if (m_crossers.TryGetValue(type, out bridge))
            {
                var crosser = (ICrosserBridge)Activator.CreateInstance(bridge, true);
                crosser.Create(inst);
                return crosser;
            }
            return inst.sysObj;
        }
    }
}
