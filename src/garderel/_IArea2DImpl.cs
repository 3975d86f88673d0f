/*
 * Lets a script instance act as IArea2D. Create stores the instance and, once per script type,
 * finds the script methods for Add3DObj and Rmv3DObj. It looks each one up by its plain name
 * first, then by its qualified interface name. The resulting pairs go into a static _MethodCache
 * shared by all instances. Each interface method finds its script method in the cache from the
 * current reflected method and invokes it through the type's environment.
 */
namespace garderel {
    internal class _IArea2DImpl : IArea2D, VM.ICrosserBridge {
        private VM.CuaInstance inst;
        public void Create(VM.CuaInstance inst) {
            this.inst = inst;
            // Lookup runs only for the first instance of a script type; later instances reuse the
            // cached methods.
            if (cache.Cached(inst.type)) {
                return;
            }
            {
                System.Reflection.MethodInfo __method = this.GetType().GetMethod("Add3DObj",
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance);
                // The signature used to match the script method is built from this host method's
                // parameters, with no return type and no generic arguments.
                var __type = new VM.MethodTypes() {
                    returnType = null,
                    args = VM.Helper.MakeParameters(inst.type.env, __method),
                    gargs = VM.Helper.NullTypes
                };
                var __imethod = VM.CuaEntry.CuaMethod(inst.type, "Add3DObj",
                    __type);
                // Falls back to the name a script uses for an explicit interface implementation.
                if (__imethod == null) {
                    __imethod = VM.CuaEntry.CuaMethod(inst.type, "garderel.IArea2D.Add3DObj",
                        __type);
                }
                cache.Add(inst.type, __method, __imethod);
            }
            {
                System.Reflection.MethodInfo __method = this.GetType().GetMethod("Rmv3DObj",
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance);
                var __type = new VM.MethodTypes() {
                    returnType = null,
                    args = VM.Helper.MakeParameters(inst.type.env, __method),
                    gargs = VM.Helper.NullTypes
                };
                var __imethod = VM.CuaEntry.CuaMethod(inst.type, "Rmv3DObj",
                    __type);
                if (__imethod == null) {
                    __imethod = VM.CuaEntry.CuaMethod(inst.type, "garderel.IArea2D.Rmv3DObj",
                        __type);
                }
                cache.Add(inst.type, __method, __imethod);
            }
        }
        public UnityEngine.GameObject Add3DObj(string name) {
            var __imethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            var __result = inst.type.env.Call(__imethod, inst, name);
            // Conv may reshape the result; anything that is not a GameObject becomes null through
            // the as cast.
            return CrossBridgeImpl.Conv(typeof(IArea2D), "Add3DObj", __result) as UnityEngine.GameObject;
        }
        public void Rmv3DObj(UnityEngine.GameObject obj) {
            var __imethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // The method returns void, so the script result is not used and Conv is not applied.
            inst.type.env.Call(__imethod, inst, obj);
        }
        private static _MethodCache cache = new _MethodCache();
    }
}
