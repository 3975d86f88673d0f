/*
 * Wraps a script object as a Util.ISerializable, so serialization code can call its Write and
 * Read. Create records the instance and, for a script type not yet cached, resolves both script
 * methods into a static cache shared by the class, by their plain or Util.ISerializable-qualified
 * name. Write and Read each find their entry by script type and current method, and pass the
 * stream on to the script.
 */
namespace garderel
{
    using System.Reflection;
    using Util;
using VM;
using Helper = VM.Helper;
    
    
    // must to inherit from class or interface.
    internal class _ISerializableImpl : ISerializable, ICrosserBridge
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
            // The argument list built from Write's single IStream parameter is what the script
            // lookup below receives.
            MethodInfo m__0 = this.GetType().GetMethod("Write", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_0 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__0)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_0 = CuaEntry.CuaMethod(inst.type, "Write", m_t_0);
            if (m_ml_0 == null) {
                m_ml_0 = CuaEntry.CuaMethod(inst.type, "Util.ISerializable.Write", m_t_0);
            }
            cache.Add(inst.type, m__0, m_ml_0);
            MethodInfo m__1 = this.GetType().GetMethod("Read", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            MethodTypes m_t_1 = new MethodTypes()
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, m__1)
,
                gargs = Helper.NullTypes
            };
            IMethod m_ml_1 = CuaEntry.CuaMethod(inst.type, "Read", m_t_1);
            if (m_ml_1 == null) {
                m_ml_1 = CuaEntry.CuaMethod(inst.type, "Util.ISerializable.Read", m_t_1);
            }
            cache.Add(inst.type, m__1, m_ml_1);
        }
        
        public void Write(IStream bs)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            // bs is passed as the sole argument after the instance.
            inst.type.env.Call(method, inst, bs);
        }
        
        public void Read(IStream bs)
        {
            IMethod method = cache.Find(inst.type, MethodBase.GetCurrentMethod());
            inst.type.env.Call(method, inst, bs);
        }
    }
}
