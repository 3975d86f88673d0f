/*
 * Lets script code act as a Util.ILogger. The first time a script type appears, Create fills a
 * static, class-wide cache for each of Debug, Info, Warn, Error and Fatal. It reflects the
 * adapter's own method, derives the argument list, and resolves the script method by its plain or
 * Util.ILogger-qualified name. Each logging method then looks up its entry by script type and
 * current method, and hands msg and e to the environment's Call along with the instance.
 */
namespace garderel
{
    using System;
    using System.Reflection;
    using Util;
using VM;
using Helper = VM.Helper;
    
    
    // must to inherit from class or interface.
    internal class _ILoggerImpl : ILogger, ICrosserBridge
    {
        private CuaInstance inst;
        /// <summary>
        /// One cache for the whole class rather than one per instance, so two loggers of the same
        /// script type share the resolved methods.
        /// </summary>
        private static _MethodCache cache = new _MethodCache();
        
        public void Create(CuaInstance inst)
        {
            // Set on every call, before the early return, so each adapter keeps its own script
            // instance even when its type is already cached.
            this.inst = inst;
            if (cache.Cached(inst.type))
            {
                return;
            }
            // GetMethod returns null when no declared method has this name, so renaming Debug
            // without updating the string leaves m__0 null.
            MethodInfo m__0 = this.GetType().GetMethod("Debug", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            // The argument list built from the (string, Exception) signature is what CuaMethod
            // receives for matching the script method.
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            // The script's own method name is tried before the interface-qualified name used by
            // explicit implementations.
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "Debug", m_t_0);
            if (m_ml_0 == null) {
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "Util.ILogger.Debug", m_t_0);
            }
            cache.Add(inst.type, m__0, m_ml_0);
            MethodInfo m__1 = this.GetType().GetMethod("Info", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_1 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__1)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_1 = CuaEntry.CuaMethod(inst.type, "Info", m_t_1);
            if (m_ml_1 == null) {
                m_ml_1 = CuaEntry.CuaMethod(inst.type, "Util.ILogger.Info", m_t_1);
            }
            cache.Add(inst.type, m__1, m_ml_1);
            MethodInfo m__2 = this.GetType().GetMethod("Warn", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_2 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__2)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_2 = CuaEntry.CuaMethod(inst.type, "Warn", m_t_2);
            if (m_ml_2 == null) {
                m_ml_2 = CuaEntry.CuaMethod(inst.type, "Util.ILogger.Warn", m_t_2);
            }
            cache.Add(inst.type, m__2, m_ml_2);
            MethodInfo m__3 = this.GetType().GetMethod("Error", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_3 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__3)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_3 = CuaEntry.CuaMethod(inst.type, "Error", m_t_3);
            if (m_ml_3 == null) {
                m_ml_3 = CuaEntry.CuaMethod(inst.type, "Util.ILogger.Error", m_t_3);
            }
            cache.Add(inst.type, m__3, m_ml_3);
            MethodInfo m__4 = this.GetType().GetMethod("Fatal", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_4 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__4)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_4 = CuaEntry.CuaMethod(inst.type, "Fatal", m_t_4);
            if (m_ml_4 == null) {
                m_ml_4 = CuaEntry.CuaMethod(inst.type, "Util.ILogger.Fatal", m_t_4);
            }
            cache.Add(inst.type, m__4, m_ml_4);
        }
        
        public void Debug(System.String msg, System.Exception e)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            // Both arguments are passed on as given, including a null e when no exception goes
            // with the message.
            inst.type.env.Call(method, inst, msg, e);
        }
        
        public void Info(System.String msg, System.Exception e)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, msg, e);
        }
        
        public void Warn(System.String msg, System.Exception e)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, msg, e);
        }
        
        public void Error(System.String msg, System.Exception e)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, msg, e);
        }
        
        public void Fatal(System.String msg, System.Exception e)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, msg, e);
        }
    }
}
