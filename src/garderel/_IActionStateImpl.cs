/*
 * Bridges a script instance to the root-namespace IActionState interface. Create stores the
 * instance, but only the first time a script type is seen does it pair each of the five adapter
 * methods with a script method in a static cache. That script method is the one with the same
 * name, or failing that the IActionState-qualified name. Each interface method then finds its
 * entry by script type and the currently running method, and passes its arguments to the
 * environment's Call. Create has to be called first, since every forwarder reads inst.type.
 */
namespace garderel
{
    using System;
    using System.Reflection;
using VM;
    
    
    /// <summary>
    /// global:: selects the root-namespace IActionState, which is distinct from any type inside
    /// garderel.
    /// </summary>
    internal class _IActionStateImpl : global::IActionState, ICrosserBridge
    {
        private CuaInstance inst;
        /// <summary>
        /// Shared by all adapter instances of this class and checked by script type, so two
        /// instances of one script type resolve their methods only once.
        /// </summary>
        private static _MethodCache cache = new _MethodCache();
        
        public void Create(CuaInstance inst)
        {
            // Stored before the cache check, so an instance of an already cached type still gets
            // its own instance bound; the early return skips only the lookups.
            this.inst = inst;
            if (cache.Cached(inst.type))
            {
                return;
            }
            // DeclaredOnly limits the search to members written in this class. The name must match
            // the forwarder exactly, because the MethodInfo found here is paired in the cache with
            // the script method that Enter later finds through GetCurrentMethod.
            MethodInfo m__0 = this.GetType().GetMethod("Enter", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // returnType stays null and no generic arguments are given. The argument list is built
            // from the adapter method's own C# signature, which for Enter has no parameters.
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "Enter", m_t_0);
            if (m_ml_0 == null) {
                // The qualified fallback carries no namespace prefix because this interface lives
                // in the root namespace.
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "IActionState.Enter", m_t_0);
            }
            cache.Add(inst.type, m__0, m_ml_0);
            MethodInfo m__1 = this.GetType().GetMethod("Leave", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_1 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__1)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_1 = CuaEntry.CuaMethod(inst.type, "Leave", m_t_1);
            if (m_ml_1 == null) {
                m_ml_1 = CuaEntry.CuaMethod(inst.type, "IActionState.Leave", m_t_1);
            }
            cache.Add(inst.type, m__1, m_ml_1);
            MethodInfo m__2 = this.GetType().GetMethod("SubEnter", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_2 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__2)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_2 = CuaEntry.CuaMethod(inst.type, "SubEnter", m_t_2);
            if (m_ml_2 == null) {
                m_ml_2 = CuaEntry.CuaMethod(inst.type, "IActionState.SubEnter", m_t_2);
            }
            cache.Add(inst.type, m__2, m_ml_2);
            MethodInfo m__3 = this.GetType().GetMethod("SubLeave", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_3 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__3)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_3 = CuaEntry.CuaMethod(inst.type, "SubLeave", m_t_3);
            if (m_ml_3 == null) {
                m_ml_3 = CuaEntry.CuaMethod(inst.type, "IActionState.SubLeave", m_t_3);
            }
            cache.Add(inst.type, m__3, m_ml_3);
            MethodInfo m__4 = this.GetType().GetMethod("SubDone", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_4 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__4)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_4 = CuaEntry.CuaMethod(inst.type, "SubDone", m_t_4);
            if (m_ml_4 == null) {
                m_ml_4 = CuaEntry.CuaMethod(inst.type, "IActionState.SubDone", m_t_4);
            }
            cache.Add(inst.type, m__4, m_ml_4);
        }
        
        public void Enter()
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, null);
        }
        
        public void Leave()
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, null);
        }
        
        /// <summary>
        /// The int value is handed to Call as the only argument after the instance.
        /// </summary>
        public void SubEnter(System.Int32 value)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, value);
        }
        
        public void SubLeave(System.Int32 value)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, value);
        }
        
        public void SubDone(System.Int32 value)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, value);
        }
    }
}
