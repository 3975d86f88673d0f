/*
 * Connects a script object to the garderel IGameEvent interface, so callers can raise OnStartGame
 * and OnStopGame on it. On the first Create for a script type, both script methods are resolved
 * into a static cache shared by all adapters. Later Creates for that type only record the
 * instance. Each event forwards to its cached script method and supplies no arguments of its own.
 */
namespace garderel
{
    using System.Reflection;
    
    using VM;
    
    
    // must to inherit from class or interface.
    internal class _IGameEventImpl : IGameEvent, ICrosserBridge
    {
        private CuaInstance inst;
        private static _MethodCache cache = new _MethodCache();
        
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type))
            {
                return;
            }
            // Looked up on the adapter's own type. The resulting MethodInfo is the key that
            // OnStartGame later recovers with GetCurrentMethod to reach the script method stored
            // beside it.
            MethodInfo m__0 = this.GetType().GetMethod("OnStartGame", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            // The plain name is tried first, then garderel.IGameEvent.OnStartGame for an explicit
            // script implementation.
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "OnStartGame", m_t_0);
            if (m_ml_0 == null) {
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "garderel.IGameEvent.OnStartGame", m_t_0);
            }
            cache.Add(inst.type, m__0, m_ml_0);
            MethodInfo m__1 = this.GetType().GetMethod("OnStopGame", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_1 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__1)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_1 = CuaEntry.CuaMethod(inst.type, "OnStopGame", m_t_1);
            if (m_ml_1 == null) {
                m_ml_1 = CuaEntry.CuaMethod(inst.type, "garderel.IGameEvent.OnStopGame", m_t_1);
            }
            cache.Add(inst.type, m__1, m_ml_1);
        }
        
        public void OnStartGame()
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            // inst must already be set by Create, or reading inst.type throws a
            // NullReferenceException.
            inst.type.env.Call(method, inst, null);
        }
        
        public void OnStopGame()
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, null);
        }
    }
}
