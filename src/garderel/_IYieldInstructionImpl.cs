/*
 * Presents a script object as a Util.IYieldInstruction by forwarding reads of the done property to
 * the script. Once per script type, Create resolves the script's get_done, by plain name or
 * Util.IYieldInstruction-qualified, into a static cache. The getter looks it up by script type and
 * current method.
 */
namespace garderel
{
    using System;
    using System.Reflection;
    using Util;
using VM;
using Helper = VM.Helper;
    
    
    // must to inherit from class or interface.
    internal class _IYieldInstructionImpl : IYieldInstruction, ICrosserBridge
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
            // get_done is the runtime name of the done getter, so GetCurrentMethod inside that
            // getter returns the MethodInfo found here.
            MethodInfo m__0 = this.GetType().GetMethod("get_done", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "get_done", m_t_0);
            if (m_ml_0 == null) {
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "Util.IYieldInstruction.get_done", m_t_0);
            }
            cache.Add(inst.type, m__0, m_ml_0);
        }
        
        public System.Boolean @done
        {
            get
            {
                IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
                // Convert.ToBoolean turns a null script result into false, and any other result
                // into its boolean conversion.
                return Convert.ToBoolean(inst.type.env.Call(method, inst, null));
            }
            set
            {
                IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
                inst.type.env.Call(method, inst, value);
            }
        }
    }
}
