/*
 * Adapts a script instance to the AutoRelease type. Create binds the instance and, once per script
 * type, resolves the script's UnInitialize into a static cache. The UnInitialize override then
 * forwards each call to the script environment. Create must run before UnInitialize, because inst
 * stays null until it does.
 */
namespace garderel
{
    using System.Reflection;
    using Util;
using VM;
using Helper = VM.Helper;
    
    
    internal class _AutoReleaseImpl : AutoRelease, ICrosserBridge
    {
        private CuaInstance inst;
        /// <summary>
        /// Static, so one cache serves every adapter of this class; it is checked by script type,
        /// which makes the lookups below run once per type.
        /// </summary>
        private static _MethodCache cache = new _MethodCache();
        
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type))
            {
                return;
            }
            MethodInfo m__0 = this.GetType().GetMethod("UnInitialize", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "UnInitialize", m_t_0);
            if (m_ml_0 == null) {
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "Util.AutoRelease.UnInitialize", m_t_0);
            }
            cache.Add(inst.type, m__0, m_ml_0);
        }
        
        public override void UnInitialize()
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, null);
        }
        
    }
}
