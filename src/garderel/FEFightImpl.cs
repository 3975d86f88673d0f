/*
 * Base class for one combat room over a set of players of type T. Initialize loads the map config,
 * stores the ids and players, and wraps the shared MemoryStream in a CodeStream. Send and
 * Broadcast reuse that stream for every message, so Initialize must run before them. Run and
 * ReSync are left to subclasses, and UnInitialize kicks every player and closes the stream.
 */
namespace garderel
{
    using System; using System.IO;
    using Net;
    using Util;
    using garderel.cfg;

    public abstract class FEFightImpl<T> : FEStateManager, IContextFight, IContextRunnable, IDispatch where T : class, IPlayer
    {
        private CodeStream m_os;
        protected MemoryStream ms = new MemoryStream();
        protected IHelper m_helper;
        protected gmapdef m_gmapdef;
        protected int m_combatId;
        protected int m_roomId;
        protected T[] m_players;
        protected bool m_running;

        #region Public Property
        public IHelper helper { get { return m_helper; } }
        public gmapdef gmapdef { get { return m_gmapdef; } }
        /// <summary>
        /// Widens the int combat id to long.
        /// </summary>
        public long uId { get { return m_combatId; } }
        public T[] players { get { return m_players; } }
        public bool running { get { return m_running; } }

        IPlayer[] IContextFight.players { get { return m_players; } }
        #endregion

        public virtual void Initialize(IHelper helper, int gmapdef, int combatId, int roomId, T[] players)
        {
            m_helper = helper;

            m_gmapdef = CSingleton<tab.gmapdef>.Inst().Find(gmapdef);
            m_combatId = combatId;
            m_roomId = roomId;
            m_players = players;
            m_os = new CodeStream(ms);
        }

        public virtual void UnInitialize()
        {
            for (int n = 0; n < m_players.Length; ++n)
            {
                m_helper.Kickout(m_players[n].playerId);
            }
            m_os.Close();
        }

        /// <summary>
        /// Returns null when no player has this id.
        /// </summary>
        protected T FindPlayer(long playerId)
        {
            return Array.Find(this.players, it => it.playerId == playerId);
        }

        public void UpdateLoadProgress(long playerId, int progress)
        {
            T p = FindPlayer(playerId);
            if (p != null) p.SetLoadProgress(progress);
        }

        public abstract void Run(int deltaMs);

        /// <summary>
        /// Rewinds the shared stream to empty and encodes the message. It then sends only the
        /// written prefix of the underlying buffer, which can be longer. Nothing is sent if
        /// encoding wrote no bytes.
        /// </summary>
        public void Send(long playerId, object proto)
        {
            m_os.SetLength(0);
            NetHelper.Encode(proto, m_os);
            if (m_os.Position > 0) { 
                m_helper.Send(playerId, ms.GetBuffer(), 0, (int)m_os.Position);
            }
        }

        /// <summary>
        /// Encodes once and sends the same bytes to every player whose loadProgress is at least
        /// 100, except the player whose id is except. Players still loading get nothing.
        /// </summary>
        public virtual void Broadcast(object proto, long except = 0L)
        {
            m_os.SetLength(0);
            NetHelper.Encode(proto, m_os);
            if (m_os.Position > 0)
            {
                for (int n = 0; n < this.players.Length; ++n) {
                    T p = this.players[n];
                    if (p.playerId != except && p.loadProgress >= 100)
                    {
                        m_helper.Send(p.playerId, ms.GetBuffer(), 0, (int)m_os.Position);
                    }
                }
            }
        }

        public virtual void OnLinkBroken(long playerId)
        {
            var x = FindPlayer(playerId);
            if (x != null) x.OnLinkBroken();
        }

        public virtual void OnReconnect(long playerId, int value)
        {
            T player = FindPlayer(playerId);
            if (player != null)
            {
                player.OnReconnect(value);
            }
        }

        public abstract void ReSync(IPlayer player, int reconnectStepId);
    }
}
