/*
 * Lets a script instance stand in for AIScriptManager.Impl. On the first instance of each script
 * type, Create finds the script methods for CreateObjAI and CreateRobotAI by plain name, then by
 * qualified name, and caches them statically. CreateObjAI forwards the object and name and returns
 * the script's result as an IAIInterface; CreateRobotAI forwards the player place, robot impl and
 * difficulty.
 */
namespace garderel {
    internal class _ImplImpl : AIScriptManager.Impl, VM.ICrosserBridge {
        private VM.CuaInstance inst;
        public void Create(VM.CuaInstance inst) {
            this.inst = inst;
            // Instances of an already resolved script type skip the reflection work.
            if (cache.Cached(inst.type)) {
                return;
            }
            {
                System.Reflection.MethodInfo __method = this.GetType().GetMethod("CreateObjAI",
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance);
                var __type = new VM.MethodTypes() {
                    returnType = null,
                    args = VM.Helper.MakeParameters(inst.type.env, __method),
                    gargs = VM.Helper.NullTypes
                };
                var __imethod = VM.CuaEntry.CuaMethod(inst.type, "CreateObjAI",
                    __type);
                if (__imethod == null) {
                    // Falls back to the name a script uses when it implements the member
                    // explicitly.
                    __imethod = VM.CuaEntry.CuaMethod(inst.type, "garderel.AIScriptManager.Impl.CreateObjAI",
                        __type);
                }
                cache.Add(inst.type, __method, __imethod);
            }
            {
                System.Reflection.MethodInfo __method = this.GetType().GetMethod("CreateRobotAI",
                    System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance);
                var __type = new VM.MethodTypes() {
                    returnType = null,
                    args = VM.Helper.MakeParameters(inst.type.env, __method),
                    gargs = VM.Helper.NullTypes
                };
                var __imethod = VM.CuaEntry.CuaMethod(inst.type, "CreateRobotAI",
                    __type);
                if (__imethod == null) {
                    __imethod = VM.CuaEntry.CuaMethod(inst.type, "garderel.AIScriptManager.Impl.CreateRobotAI",
                        __type);
                }
                cache.Add(inst.type, __method, __imethod);
            }
        }
        public IAIInterface CreateObjAI(FEDriveAIObj obj, string name) {
            var __imethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            var __result = inst.type.env.Call(__imethod, inst, obj, name);
            // A result that is not an IAIInterface after Conv becomes null rather than throwing.
            return CrossBridgeImpl.Conv(typeof(AIScriptManager.Impl), "CreateObjAI", __result) as IAIInterface;
        }
        public void CreateRobotAI(FEPlayerPlace player, IRobotImpl impl, int diff) {
            var __imethod = cache.Find(inst.type, System.Reflection.MethodBase.GetCurrentMethod());
            // Nothing comes back, so no Conv step is needed.
            inst.type.env.Call(__imethod, inst, player, impl, diff);
        }
        private static _MethodCache cache = new _MethodCache();
    }
}
