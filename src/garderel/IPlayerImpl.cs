/*
 * Wraps a player inside a fight room. It copies the source player's data, then tracks link loss
 * and loading progress, and sends load notifications through the room. Initialize must run before
 * OnReconnect or SetLoadProgress, because both use the room. Once loading reaches 100 it asks the
 * room to resync the wrapped player from the stored reconnect step.
 */
using garderel.vellabex;

namespace garderel
{
    public class IPlayerImpl<T> : IPlayer
        where T : class, IContextFight
    {
        T m_room;
        /// <summary>
        /// This is the player object handed to the room's ReSync, so the room sees that player and
        /// not this wrapper.
        /// </summary>
        IPlayer m_impl;

        Camp m_camp;
        ProtoDetailPlayer m_pdp;
        GMapPvpLoadNotify.Robot m_robot;
        bool m_linkbroken;
        int m_loadProgress;
        int m_reconnectStepId;

        /// <summary>
        /// The id comes from the detail data, so the constructor's robot fallback keeps this
        /// working when the source had no pdp.
        /// </summary>
        public long playerId { get { return m_pdp.player.Id; } }
        public Camp camp { get { return m_camp; } }
        public ProtoDetailPlayer pdp { get { return m_pdp; } }
        public GMapPvpLoadNotify.Robot robot { get { return m_robot; } }
        public bool linkbroken { get { return m_linkbroken; } }
        public int loadProgress { get { return m_loadProgress; } }

        /// <summary>
        /// Copies the source player's state once. A player already marked as disconnected starts at
        /// progress 0, and any other player starts fully loaded at 100.
        /// </summary>
        public IPlayerImpl(IPlayer impl, IPlayer value)
        {
            this.m_impl = impl;
            this.m_pdp = value.pdp;
            this.m_robot = value.robot;
            this.m_camp = value.camp;
            this.m_linkbroken = value.linkbroken;
            m_loadProgress = m_linkbroken ? 0 : 100;
            m_reconnectStepId = 0;

            // With no detail data, one is built from the robot data, so robots get a pdp like
            // humans do.
            if (m_pdp == null)
            {
                m_pdp = IFEPlayer.MakeRobot(m_robot);
            }
        }

        public void Initialize(T room)
        {
            m_room = room;
        }

        /// <summary>
        /// Setting progress back to 0 lets SetLoadProgress work again after reconnect, since it
        /// ignores calls once progress has reached 100.
        /// </summary>
        public void OnLinkBroken()
        {
            m_linkbroken = true;
            m_loadProgress = 0;
        }

        /// <summary>
        /// Resets progress and stores the step to resume from. A positive value skips loading and
        /// resyncs straight away, and any other value sends this player a full snapshot of the
        /// room's loading state.
        /// </summary>
        public void OnReconnect(int value)
        {
            m_linkbroken = false;
            m_loadProgress = 0;
            m_reconnectStepId = value;
            
            if (value > 0)
            {
                // Progress was just reset to 0, so this call gets past the guard and triggers
                // ReSync with the stored step id.
                SetLoadProgress(100);
            }
            else
            {
                GMapPvpLoadNotify loadNotif = new GMapPvpLoadNotify
                {
                    act = NotifyAction.Sy,
                    gmapdefId = m_room.gmapdef.id
                };

                // Each room player is listed in room order with camp, progress and both data
                // forms, and only this player receives the list.
                for (int i = 0; i < m_room.players.Length; ++i)
                {
                    IPlayer other = m_room.players[i];
                    GMapPvpLoadNotify.Pdp pdp = new GMapPvpLoadNotify.Pdp
                    {
                        camp = (int)other.camp,
                        loadingProgress = other.loadProgress,
                        pdp = other.pdp,
                        robot = other.robot
                    };
                    
                    loadNotif.players.Add(pdp);
                }

                m_room.Send(playerId, loadNotif);
            }
        }

        /// <summary>
        /// This method does nothing once progress has reached 100, so ReSync runs at most once per
        /// loading cycle. For example, going from 40 to 100 resyncs, and a later call with 50 is
        /// ignored.
        /// </summary>
        public void SetLoadProgress(int now)
        {
            if (m_loadProgress >= 100)
                return;
            
            m_loadProgress = now;
            if (m_loadProgress >= 100)
            {
                m_room.ReSync(m_impl, m_reconnectStepId);
            }
            else
            {
                // This notification carries only each player's progress, in room order, with no
                // camp or player data.
                GMapPvpLoadNotify loadNotif = new GMapPvpLoadNotify();
                loadNotif.act = NotifyAction.Up;
                
                for (int i = 0; i < m_room.players.Length; ++i)
                {
                    IPlayer other = m_room.players[i];
                    loadNotif.players.Add(new GMapPvpLoadNotify.Pdp {
                        loadingProgress = other.loadProgress,
                    });
                }

                m_room.Send(playerId, loadNotif);
            }
        }
    }

}
