/*
 * Lets a script object stand in for Net.IProto. Once per script type, Create stores the script's
 * Process method, found by plain name or as Net.IProto.Process, in a static cache. Process then
 * forwards to it with no parameters of its own, so Create must come first.
 */
namespace garderel
{
    using System.Reflection;
    using Net;
    
    using VM;
    
    
    // must to inherit from class or interface.
    internal class _IProtoImpl : IProto, ICrosserBridge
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
            MethodInfo m__0 = this.GetType().GetMethod("Process", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "Process", m_t_0);
            if (m_ml_0 == null) {
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "Net.IProto.Process", m_t_0);
            }
            cache.Add(inst.type, m__0, m_ml_0);
        }
        
        public void Process()
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            // Throws a NullReferenceException if Create has not set inst.
            inst.type.env.Call(method, inst, null);
        }
    }
}
