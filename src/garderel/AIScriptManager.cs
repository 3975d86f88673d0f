namespace garderel {
    public class AIScriptManager {
        /// <summary>
        /// Must be assigned before any AI is created. It is null until then.
        /// </summary>
        public static Impl factory;
        public interface Impl {

            IAIInterface CreateObjAI(FEDriveAIObj obj, string name);

            void CreateRobotAI(FEPlayerPlace player, IRobotImpl impl, int diff);

        }

        /// <summary>
        /// The Impl the program sets at boot when no script supplies one. Units run on their
        /// behaviour trees alone, so no unit gets a script. A robot gets the robotAI row of its
        /// difficulty and a looper that does nothing: the robot's decisions lived in scripts.
        /// </summary>
        public class NativeImpl : Impl {

            public IAIInterface CreateObjAI(FEDriveAIObj obj, string name) {
                return null;
            }

            public void CreateRobotAI(FEPlayerPlace player, IRobotImpl impl, int diff) {
                impl.Initialze(new Looper(), CSingleton<tab.robotAI>.Inst().Find(diff));
            }

            class Looper : IAIInterface {
                public void Start() { }
                public void Stop() { }
                public void OnLockStepUpdate(int deltaMs) { }
            }
        }
    }


}
