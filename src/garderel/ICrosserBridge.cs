/*
 * Bridges IDisposable, IEnumerator and IEnumerable to methods of a script type run by the VM. Each
 * bridge class keeps a static _MethodCache shared by all its instances. The first time Create sees
 * a VM type, it looks up each interface member by plain name, then by interface-qualified name,
 * and records the result under the .NET method's name. Each interface member later looks itself up
 * by its own runtime method name and forwards the call through env.Call on the stored instance.
 * Create must run before any member, since Find indexes the per-type table directly.
 */
using System.Collections.Generic;
using VM;


namespace garderel
{
    /// <summary>
    /// Maps a VM type to its resolved methods, keyed by the .NET method name.
    /// </summary>
    class _MethodCache
    {
        public bool Cached(IType type)
        {
            // True once Add has run for the type, so Create resolves each VM type only once.
            return m_methods.ContainsKey(type);
        }
        public void Add(IType type, System.Reflection.MethodInfo sysMethod, IMethod cvmMethod)
        {
            Dictionary<string, IMethod> methods;
            if (!m_methods.TryGetValue(type, out methods))
                m_methods.Add(type, methods = new Dictionary<string, IMethod>());
            // Keyed by name alone, so a second Add with the same name for one type throws from
            // Dictionary.Add. The Cached check in Create keeps a type from being added twice.
            methods.Add(sysMethod.Name, cvmMethod);
        }
        public IMethod Find(IType type, System.Reflection.MethodBase sysMethod)
        {
            IMethod cvmMethod;
            // Indexing throws KeyNotFoundException when the type was never added. A name that is
            // absent leaves cvmMethod null.
            m_methods[type].TryGetValue(sysMethod.Name, out cvmMethod);
            return cvmMethod;
        }
        private Dictionary<IType, Dictionary<string, IMethod>> m_methods = new Dictionary<IType, Dictionary<string, IMethod>>();
    }
    class _IDisposableImpl : System.IDisposable, VM.ICrosserBridge
    {
        /// <summary>
        /// Static, so every _IDisposableImpl instance shares the resolution for a given VM type.
        /// </summary>
        static _MethodCache cache = new _MethodCache();

        private CuaInstance inst;
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type))
                return;
            // DeclaredOnly limits the search to this class's own public instance methods, giving
            // the MethodInfo whose Name becomes the cache key.
            var sysMethod = this.GetType().GetMethod("Dispose", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
            var protoType = new MethodTypes
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, sysMethod),
                gargs = Helper.NullTypes
            };
            var cvmMethod = CuaEntry.CuaMethod(inst.type, "Dispose", protoType);
            // Falls back to the interface-qualified name, the form an explicit implementation
            // takes. If both lookups fail, null is cached.
            if (null == cvmMethod)
                cvmMethod = CuaEntry.CuaMethod(inst.type, "System.IDisposable.Dispose", protoType);
            cache.Add(inst.type, sysMethod, cvmMethod);
        }
        public void Dispose()
        {
            // GetCurrentMethod returns this Dispose method, so its Name matches the key recorded
            // in Create.
            var cvmMethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cvmMethod, inst);
        }
    }
    class _IEnumeratorImpl : System.Collections.IEnumerator, VM.ICrosserBridge
    {
        /// <summary>
        /// Separate from the other bridges' caches, so method names from different interfaces never
        /// mix.
        /// </summary>
        static _MethodCache cache = new _MethodCache();

        private CuaInstance inst;
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type))
                return;
            {
                var sysMethod = this.GetType().GetMethod("MoveNext", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
                var protoType = new MethodTypes
                {
                    returnType = null,
                    args = Helper.MakeParameters(inst.type.env, sysMethod),
                    gargs = Helper.NullTypes
                };
                var cvmMethod = CuaEntry.CuaMethod(inst.type, "MoveNext", protoType);
                if (null == cvmMethod)
                    cvmMethod = CuaEntry.CuaMethod(inst.type, "System.Collections.IEnumerator.MoveNext", protoType);
                cache.Add(inst.type, sysMethod, cvmMethod);
            }
            {
                // The getter's method name is get_Current, which is also what GetCurrentMethod
                // reports inside the getter, so the keys line up.
                var sysMethod = this.GetType().GetMethod("get_Current", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
                var protoType = new MethodTypes
                {
                    returnType = null,
                    args = Helper.MakeParameters(inst.type.env, sysMethod),
                    gargs = Helper.NullTypes
                };
                var cvmMethod = CuaEntry.CuaMethod(inst.type, "get_Current", protoType);
                if (null == cvmMethod)
                    cvmMethod = CuaEntry.CuaMethod(inst.type, "System.Collections.IEnumerator.get_Current", protoType);
                cache.Add(inst.type, sysMethod, cvmMethod);
            }
            {
                var sysMethod = this.GetType().GetMethod("Reset", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
                var protoType = new MethodTypes
                {
                    returnType = null,
                    args = Helper.MakeParameters(inst.type.env, sysMethod),
                    gargs = Helper.NullTypes
                };
                var cvmMethod = CuaEntry.CuaMethod(inst.type, "Reset", protoType);
                if (null == cvmMethod)
                    cvmMethod = CuaEntry.CuaMethod(inst.type, "System.Collections.IEnumerator.Reset", protoType);
                cache.Add(inst.type, sysMethod, cvmMethod);
            }
        }
        public object Current
        {
            get
            {
                var cvmMethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                var __ret = inst.type.env.Call(cvmMethod, inst);
                // The raw VM result goes through Conv, tagged with the interface and member name,
                // before it is returned as object.
                return CrossBridgeImpl.Conv(typeof(System.Collections.IEnumerator), "Current", __ret);
            }
            set
            {
                var cvmMethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
                inst.type.env.Call(cvmMethod, inst, new object[] { value });
            }
        }
        public bool MoveNext()
        {
            var cvmMethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            var __ret = inst.type.env.Call(cvmMethod, inst);
            // Convert.ToBoolean turns a null result into false, which ends enumeration.
            return System.Convert.ToBoolean(__ret);
        }
        public void Reset()
        {
            var cvmMethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            inst.type.env.Call(cvmMethod, inst);
        }
    }
    class _IEnumerableImpl : System.Collections.IEnumerable, VM.ICrosserBridge
    {
        static _MethodCache cache = new _MethodCache();

        private CuaInstance inst;
        public void Create(CuaInstance inst)
        {
            this.inst = inst;
            if (cache.Cached(inst.type))
                return;
            var sysMethod = this.GetType().GetMethod("GetEnumerator", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
            var protoType = new MethodTypes
            {
                returnType = null,
                args = Helper.MakeParameters(inst.type.env, sysMethod),
                gargs = Helper.NullTypes
            };
            var cvmMethod = CuaEntry.CuaMethod(inst.type, "GetEnumerator", protoType);
            if (null == cvmMethod)
                cvmMethod = CuaEntry.CuaMethod(inst.type, "System.Collections.IEnumerable.GetEnumerator", protoType);
            cache.Add(inst.type, sysMethod, cvmMethod);
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            var cvmMethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            var __ret = inst.type.env.Call(cvmMethod, inst);
            // A result that Conv does not turn into an IEnumerator becomes null through the as
            // cast.
            return CrossBridgeImpl.Conv(typeof(System.Collections.IEnumerable), "GetEnumerator", __ret) as System.Collections.IEnumerator;
        }
    }

}
