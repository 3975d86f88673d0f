/*
 * Forwards the ICfgSerializer interface to a script object. Create resolves the script's Read,
 * Write, JsonRead and JsonWrite once per script type into a shared static cache, trying the plain
 * name first and then the Util.ICfgSerializer-qualified one. The four interface methods look up
 * their script counterpart by script type and current method, and call it through the environment.
 * Read and JsonRead pass the raw result through Conv, and JsonWrite turns it into a string. Create
 * must come before them, because inst is unset until then.
 */
namespace garderel
{
    using System;
    using System.Reflection;
    using Util;
using VM;
using Helper = VM.Helper;
    
    
    // must to inherit from class or interface.
    internal class _ICfgSerializerImpl : ICfgSerializer, ICrosserBridge
    {
        private CuaInstance inst;
        private static _MethodCache cache = new _MethodCache();
        
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            // Adapters created after the first one for a script type skip resolution here, but
            // they have already kept their own inst.
            if (cache.Cached(inst.type))
            {
                return;
            }
            MethodInfo m__0 = this.GetType().GetMethod("Read", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // For Read the argument list comes from its (Type, IStream) parameters, with no return
            // type or generic arguments supplied.
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "Read", m_t_0);
            if (m_ml_0 == null) {
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "Util.ICfgSerializer.Read", m_t_0);
            }
            // Pairs this adapter's Read MethodInfo with the resolved script method under the
            // script type, which is the entry Find returns inside Read.
            cache.Add(inst.type, m__0, m_ml_0);
            MethodInfo m__1 = this.GetType().GetMethod("Write", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_1 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__1)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_1 = CuaEntry.CuaMethod(inst.type, "Write", m_t_1);
            if (m_ml_1 == null) {
                m_ml_1 = CuaEntry.CuaMethod(inst.type, "Util.ICfgSerializer.Write", m_t_1);
            }
            cache.Add(inst.type, m__1, m_ml_1);
            MethodInfo m__2 = this.GetType().GetMethod("JsonRead", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_2 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__2)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_2 = CuaEntry.CuaMethod(inst.type, "JsonRead", m_t_2);
            if (m_ml_2 == null) {
                m_ml_2 = CuaEntry.CuaMethod(inst.type, "Util.ICfgSerializer.JsonRead", m_t_2);
            }
            cache.Add(inst.type, m__2, m_ml_2);
            MethodInfo m__3 = this.GetType().GetMethod("JsonWrite", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_3 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__3)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_3 = CuaEntry.CuaMethod(inst.type, "JsonWrite", m_t_3);
            if (m_ml_3 == null) {
                m_ml_3 = CuaEntry.CuaMethod(inst.type, "Util.ICfgSerializer.JsonWrite", m_t_3);
            }
            cache.Add(inst.type, m__3, m_ml_3);
        }
        
        public System.Object Read(System.Type type, IStream os)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            var ret_value = inst.type.env.Call(method, inst, type, os);
            // The interface type and member name are handed to Conv together with the raw script
            // result, and the value it returns is cast to object.
            return (System.Object)CrossBridgeImpl.Conv(typeof(Util.ICfgSerializer), "Read", ret_value);
        }
        
        public void Write(System.Object value, IStream os)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, value, os);
        }
        
        public System.Object JsonRead(System.Type type, System.String json)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            object ret_value = inst.type.env.Call(method, inst, type, json);
            return (System.Object)CrossBridgeImpl.Conv(typeof(Util.ICfgSerializer), "JsonRead", ret_value);
        }
        
        public System.String JsonWrite(System.Object value)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            // Convert.ToString yields an empty string when the script returns null, and otherwise
            // the value's string form.
            return Convert.ToString(inst.type.env.Call(method, inst, value));
        }
    }
}
