/*
 * Rp adapts a battle participant to IPlayer, backed by a detailed player record or, when that is
 * null, by a robot record; link handling does nothing and load progress is only stored.
 * PreparePlayer is a plain holder of per-player preparation data.
 */
namespace garderel
{
    public class Rp : IPlayer
    {
        private long m_teamId;
        public Camp camp { get; set; }

        public long playerId
        {
            get
            {
                // With no pdp the id comes from robot, so one of the two must be set.
                if (pdp == null) return robot.uId;
                return pdp.player.Id;
            }
        }
        public vellabex.ProtoDetailPlayer pdp { get; set; }
        public vellabex.GMapPvpLoadNotify.Robot robot { get; set; }
        public bool isRobot
        {
            get { return robot != null; }
        }

        public long teamId
        {
            get { return m_teamId; }
            set { m_teamId = value; }
        }

        private int m_loadProgress;
        public int loadProgress
        {
            get { return m_loadProgress; }
        }

        public bool linkbroken
        {
            get { return false; }
        }

        public void OnLinkBroken()
        {
        }

        public void OnReconnect(int value)
        {
        }

        public void SetLoadProgress(int loadProgress)
        {
            m_loadProgress = loadProgress;
        }
    }

    public class PreparePlayer
    {
        public long teamId;
        public vellabex.ProtoPlayer player;
        public int loadProgress;
        public bool confirm;
    }
}
