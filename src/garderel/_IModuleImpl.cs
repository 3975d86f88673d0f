/*
 * Makes a script object usable as the garderel IModule, forwarding OnLogin, OnLogout, OnMainEnter
 * and OnMainExit into the script environment. Create binds the instance and, unless the script
 * type is already in the static cache, resolves all four script methods. It records each one
 * against the adapter's own MethodInfo. Each hook then finds its script method through that same
 * MethodInfo and calls it with the instance and no parameters of its own. Create therefore has to
 * run before any hook fires.
 */
namespace garderel
{
    using System.Reflection;
    
    using VM;
    
    
    // must to inherit from class or interface.
    internal class _IModuleImpl : IModule, ICrosserBridge
    {
        private CuaInstance inst;
        /// <summary>
        /// Static and checked by script type, so the four lookups happen once per type, however
        /// many modules of that type are created.
        /// </summary>
        private static _MethodCache cache = new _MethodCache();
        
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            // The check is per script type, not per instance: a second module of a type already
            // seen returns here with only inst set.
            if (cache.Cached(inst.type))
            {
                return;
            }
            // Public, NonPublic and DeclaredOnly together make the search cover exactly the
            // instance members this class declares, whatever their visibility.
            MethodInfo m__0 = this.GetType().GetMethod("OnLogin", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            // The fallback name is namespace-qualified as garderel.IModule, unlike the Util
            // adapters.
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "OnLogin", m_t_0);
            if (m_ml_0 == null) {
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "garderel.IModule.OnLogin", m_t_0);
            }
            cache.Add(inst.type, m__0, m_ml_0);
            MethodInfo m__1 = this.GetType().GetMethod("OnLogout", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_1 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__1)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_1 = CuaEntry.CuaMethod(inst.type, "OnLogout", m_t_1);
            if (m_ml_1 == null) {
                m_ml_1 = CuaEntry.CuaMethod(inst.type, "garderel.IModule.OnLogout", m_t_1);
            }
            cache.Add(inst.type, m__1, m_ml_1);
            MethodInfo m__2 = this.GetType().GetMethod("OnMainEnter", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_2 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__2)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_2 = CuaEntry.CuaMethod(inst.type, "OnMainEnter", m_t_2);
            if (m_ml_2 == null) {
                m_ml_2 = CuaEntry.CuaMethod(inst.type, "garderel.IModule.OnMainEnter", m_t_2);
            }
            cache.Add(inst.type, m__2, m_ml_2);
            MethodInfo m__3 = this.GetType().GetMethod("OnMainExit", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_3 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__3)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_3 = CuaEntry.CuaMethod(inst.type, "OnMainExit", m_t_3);
            if (m_ml_3 == null) {
                m_ml_3 = CuaEntry.CuaMethod(inst.type, "garderel.IModule.OnMainExit", m_t_3);
            }
            cache.Add(inst.type, m__3, m_ml_3);
        }
        
        public void OnLogin()
        {
            // GetCurrentMethod returns OnLogin's own MethodInfo, which matches the one Create
            // stored for it.
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, null);
        }
        
        public void OnLogout()
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, null);
        }
        
        public void OnMainEnter()
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, null);
        }
        
        public void OnMainExit()
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, null);
        }
    }
}
