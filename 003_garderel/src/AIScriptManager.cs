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


    }


}
