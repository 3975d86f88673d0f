/*
 * Exposes a script object as a Net.IProtoFactory. The first time a script type is seen, Create
 * resolves the script's Alloc, Free, Decode and Encode into a static cache, trying the plain name
 * and then the Net.IProtoFactory-qualified one. Alloc and Decode forward their arguments and pass
 * the script's result through CrossBridgeImpl.Conv before returning it as object. Free and Encode
 * forward their arguments and return nothing. All four depend on Create having set inst.
 */
namespace garderel
{
    using System;
    using System.Reflection;
    using Net;
    using Util;
using VM;
using Helper = VM.Helper;
    
    
    // must to inherit from class or interface.
    internal class _IProtoFactoryImpl : IProtoFactory, ICrosserBridge
    {
        private CuaInstance inst;
        /// <summary>
        /// Shared across every adapter of this class and filled once per script type.
        /// </summary>
        private static _MethodCache cache = new _MethodCache();
        
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type))
            {
                return;
            }
            // This MethodInfo is stored beside the script method, and GetCurrentMethod inside
            // Alloc yields the same method, which is how Alloc finds its script counterpart.
            MethodInfo m__0 = this.GetType().GetMethod("Alloc", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // The argument list is derived from Alloc's single int parameter and used to look up
            // the script Alloc.
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "Alloc", m_t_0);
            if (m_ml_0 == null) {
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "Net.IProtoFactory.Alloc", m_t_0);
            }
            cache.Add(inst.type, m__0, m_ml_0);
            MethodInfo m__1 = this.GetType().GetMethod("Free", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_1 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__1)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_1 = CuaEntry.CuaMethod(inst.type, "Free", m_t_1);
            if (m_ml_1 == null) {
                m_ml_1 = CuaEntry.CuaMethod(inst.type, "Net.IProtoFactory.Free", m_t_1);
            }
            cache.Add(inst.type, m__1, m_ml_1);
            MethodInfo m__2 = this.GetType().GetMethod("Decode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_2 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__2)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_2 = CuaEntry.CuaMethod(inst.type, "Decode", m_t_2);
            if (m_ml_2 == null) {
                m_ml_2 = CuaEntry.CuaMethod(inst.type, "Net.IProtoFactory.Decode", m_t_2);
            }
            cache.Add(inst.type, m__2, m_ml_2);
            MethodInfo m__3 = this.GetType().GetMethod("Encode", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_3 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__3)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_3 = CuaEntry.CuaMethod(inst.type, "Encode", m_t_3);
            if (m_ml_3 == null) {
                m_ml_3 = CuaEntry.CuaMethod(inst.type, "Net.IProtoFactory.Encode", m_t_3);
            }
            cache.Add(inst.type, m__3, m_ml_3);
        }
        
        public System.Object Alloc(System.Int32 pId)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            // pId goes to the script as the only argument, and the raw result is kept for
            // conversion.
            var ret_value = inst.type.env.Call(method, inst, pId);
            // Conv receives the interface type and member name along with the raw result, and its
            // value is returned as object.
            return (System.Object)CrossBridgeImpl.Conv(typeof(Net.IProtoFactory), "Alloc", ret_value);
        }
        
        public void Free(System.Object proto)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, proto);
        }
        
        public System.Object Decode(IStream ms)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            var ret_value = inst.type.env.Call(method, inst, ms);
            return (System.Object)CrossBridgeImpl.Conv(typeof(Net.IProtoFactory), "Decode", ret_value);
        }
        
        public void Encode(System.Object proto, IStream ms)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            // proto and the stream are forwarded in the order the interface declares them.
            inst.type.env.Call(method, inst, proto, ms);
        }
    }
}
