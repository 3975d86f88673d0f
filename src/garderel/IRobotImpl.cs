/*
 * Lets robot-controlled players issue in-match commands. Every command takes the acting
 * FEPlayerPlace first, and a setup call hands over the AI loop and its robotAI config.
 */
using garderel.cfg;

namespace garderel
{
    public interface IRobotImpl
    {
        void Initialze(IAIInterface looper, robotAI robotAI);

        /// <summary>
        /// The index and coord are passed through unchanged, and their meaning comes from the
        /// caller.
        /// </summary>
        void RaxPlace(FEPlayerPlace robot, int idx, int coord);

        void RaxDestroy(FEPlayerPlace robot, int coord);

        void CastSki(FEPlayerPlace robot, int idx, int coord, int skiOpt);

        void OpenEvent(FEPlayerPlace robot, int idx);

        /// <summary>
        /// The option is the same kind of close code that ICK.Close receives.
        /// </summary>
        void CloseEvent(FEPlayerPlace robot, int idx, int option);

        void CardFix(FEPlayerPlace robot, int idx);

        void CardRefresh(FEPlayerPlace robot);

        /// <summary>
        /// Here mId is the hero's config id, not a slot index.
        /// </summary>
        void BuyHero(FEPlayerPlace robot, int mId);

        void CastHeroSkill(FEPlayerPlace robot, int skiId);

        void Talk(FEPlayerPlace robot, int emotionId);
    }
}
