/*
 * Lets a script instance act as IListRectable. The script's Size method is found once per script
 * type and stored in a static cache, and each call passes the index to it.
 */
namespace garderel {
    internal class _IListRectableImpl : IListRectable, VM.ICrosserBridge {
        private VM.CuaInstance inst;
        public void Create(VM.CuaInstance inst) {
            this.inst = inst;
            if (cache.Cached(inst.type)) {
                return;
            }
            {
                System.Reflection.MethodInfo __method = this.GetType().GetMethod("Size",
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance);
                var __type = new VM.MethodTypes() {
                    returnType = null,
                    args = VM.Helper.MakeParameters(inst.type.env, __method),
                    gargs = VM.Helper.NullTypes
                };
                var __imethod = VM.CuaEntry.CuaMethod(inst.type, "Size",
                    __type);
                if (__imethod == null) {
                    // The fallback name here is IListRectable.Size, with no namespace prefix.
                    __imethod = VM.CuaEntry.CuaMethod(inst.type, "IListRectable.Size",
                        __type);
                }
                cache.Add(inst.type, __method, __imethod);
            }
        }
        public UnityEngine.Vector2 Size(int index) {
            var __imethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            var __result = inst.type.env.Call(__imethod, inst, index);
            // This is an unboxing cast, so a null or non-Vector2 result after Conv throws instead
            // of giving a default value.
            return (UnityEngine.Vector2)CrossBridgeImpl.Conv(typeof(IListRectable), "Size", __result);
        }
        private static _MethodCache cache = new _MethodCache();
    }
}
