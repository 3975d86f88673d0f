/*
 * Tracks the client's side of one PvP session as it moves through room preparation (teaming or
 * matching), loading, and fighting. Server notifies feed PrepareSync and LoadSync, and EnterFight
 * and LeaveFight come from the battle. Most state changes are announced through onStateSync.
 * During loading, a per-frame hook reports scene progress to the server once per second, and
 * EnterFight removes that hook. The connection to the stored address is opened by Start and
 * reopened by CloseWhenExcept after an abnormal close while loading or fighting.
 */
using System;
using System.Collections.Generic;
using config;
using UnityEngine;
using garderel;
using garderel.tab;
using garderel.cfg;
using garderel.vellabex;
using Util;

namespace garderel
{
    public class MMOWatcher : Singleton<MMOWatcher>
    {
        public string addr { get; private set; }
        public cfg.gmapdef gmapdef { get; private set; }
        public int combatId { get; private set; }
        //准备
        public List<PreparePlayer> pplayers = new List<PreparePlayer>();
        //加载和战斗
        public List<IPlayer> players = new List<IPlayer>();
        public PvpState state { get { return m_state; } }
        public ParamActions onStateSync = new ParamActions();
        public ParamActions onExtraSync = new ParamActions();
        private PvpState m_state = PvpState.Unknown;
        private Refresher m_loadingRefresher = new Refresher(1000);
        private long m_startTimeMs;
        private ILockStepFight m_battle;

        public int GetUsedSec()
        {
            // The elapsed time is server time minus the start time, in whole seconds. For example,
            // a start 5000 ms before the current server time gives 5.
            return (int)(TimerManager.Inst().serverTimeMs - m_startTimeMs) / 1000;
        }

        private void Clear()
        {
            // Clear resets the session fields and the load/fight player list, but it leaves
            // pplayers, addr and m_battle as they are.
            gmapdef = null;
            combatId = 0;
            m_state = PvpState.Unknown;
            m_startTimeMs = 0;
            players.Clear();
        }

        //重连进入
        public void RecoverPvp(string addr)
        {
            // This only stores the address; no connection is opened here.
            this.addr = addr;
        }

        //城战内容中的进入
        public void Start()
        {
            Clear();
            addr = addr;
            HttpNetwork.pvp.Start(addr, CloseWhenExcept);
            // The connect report sends 0 as its value on a fresh entry.
            HttpNetwork.pvp.Communicate(new GMapPvpConnectReport() { playerId = AuthModule.MyId(), value = 0 });
        }

        public void Stop()
        {
            Clear();
            // Listeners are notified before the network is stopped.
            onStateSync.Fire();
            HttpNetwork.pvp.Stop();
        }

        public IPlayer Me()
        {
            // Returns null if the local player is not in the list.
            return players.Find(it => it.playerId == AuthModule.MyId());
        }

        public PreparePlayer FindPPlayer(long playerId)
        {
            return pplayers.Find(it => it.player.Id == playerId);
        }

        public List<PreparePlayer> AllTeamPlayers(long playerId)
        {
            List<PreparePlayer> tp = new List<PreparePlayer>();
            // playerId must be in pplayers, because me is dereferenced below. The result includes
            // that player as well.
            PreparePlayer me = pplayers.Find(it => it.player.Id == playerId);
            for (int i = 0; i < pplayers.Count; ++i)
            {
                if (me.teamId == pplayers[i].teamId)
                {
                    tp.Add(pplayers[i]);
                }
            }
            return tp;
        }

        public void PrepareSync(GDnsRoomInfoNotify prepareNo)
        {
            switch (prepareNo.act)
            {
                // Sy carries the full room, so the list is rebuilt rather than merged.
                case NotifyAction.Sy:
                    {
                        pplayers.Clear();
                        switch (prepareNo.state)
                        {
                            case GDnsRoomInfoNotify.State.stTeaming:
                                // States other than teaming and matching leave m_state unchanged.
                                m_state = PvpState.Teaming;
                                break;
                            case GDnsRoomInfoNotify.State.stMatching:
                                m_state = PvpState.Matching;
                                break;
                        }
                        this.gmapdef = CSingleton<tab.gmapdef>.Inst().Find(prepareNo.gmapdefId);
                        // The start time is back-dated by the time the server says has already
                        // passed. For example, if 30 s have passed and server time is 100000 ms,
                        // the start is 70000 ms and GetUsedSec returns 30.
                        this.m_startTimeMs = TimerManager.Inst().serverTimeMs - prepareNo.usedTimeSec * 1000;
                        for (int i = 0; i < prepareNo.tplayers.Count; ++i)
                        {
                            GDnsRoomInfoNotify.TeamPlayer tp = prepareNo.tplayers[i];
                            pplayers.Add(new PreparePlayer
                            {
                                teamId = tp.leader,
                                player = tp.player,
                                confirm = prepareNo.prepares.Contains(tp.player.Id),
                                loadProgress = 0,
                            });
                        }
                        break;
                    }
                // Up only refreshes who has confirmed; the player list itself is kept.
                case NotifyAction.Up:
                    {
                        for (int i = 0; i < pplayers.Count; ++i)
                        {
                            PreparePlayer pp = pplayers[i];
                            pp.confirm = prepareNo.prepares.Contains(pp.player.Id);
                        }
                        break;
                    }
            }
            // Listeners are notified for every prepare notify, whatever its action.
            this.onStateSync.Fire();
        }

        public void LoadSync(GMapPvpLoadNotify loadNo)
        {
            // Each load notify, of either action, registers the per-frame progress reporter and
            // restarts the 1000 ms reporting interval.
            TimerManager.Inst().onFrameUpdate.Add(OnUpdate);
            m_state = PvpState.Loading;
            m_loadingRefresher.Reset(1000);
            switch (loadNo.act)
            {
                case NotifyAction.Sy:
                    {
                        players.Clear();
                        this.gmapdef = CSingleton<tab.gmapdef>.Inst().Find(loadNo.gmapdefId);
                        // A full load sync resets combatId to 0 and rebuilds the player list from
                        // the notify.
                        this.combatId = 0;
                        for (int i = 0; i < loadNo.players.Count; ++i)
                        {
                            var ld = loadNo.players[i];
                            var lrp = new Rp
                            {
                                camp = (Camp)ld.camp,
                                pdp = ld.pdp,
                                robot = ld.robot,
                            };
                            lrp.SetLoadProgress(ld.loadingProgress);
                            players.Add(lrp);
                        }
                        this.onStateSync.Fire();
                        break;
                    }
                case NotifyAction.Up:
                    {
                        for (int i = 0; i < loadNo.players.Count; ++i)
                        {
                            var ld = loadNo.players[i];
                            // Entries without pdp are skipped. Every other entry's player must
                            // already be in players, or Find returns null and the call throws.
                            if (ld.pdp != null)
                            {
                                players.Find(it => it.playerId == ld.pdp.player.Id).SetLoadProgress(ld.loadingProgress);
                            }
                        }
                        // Progress updates do not fire onStateSync.
                        break;
                    }
            }
        }

        public void EnterFight(ILockStepFight battle)
        {
            // Stops the loading-progress reports that LoadSync started.
            TimerManager.Inst().onFrameUpdate.Rmv(OnUpdate);
            m_battle = battle;
            m_state = PvpState.Fighting;
            onStateSync.Fire();
        }

        public void LeaveFight()
        {
            m_battle = null;
            // The session is cleared and announced only when it was actually fighting.
            if (m_state == PvpState.Fighting)
            {
                Clear();
                onStateSync.Fire();
            }
        }

        public void OnceAgain()
        {
        }

        public void PveReborn()
        {
        }

        private void OnUpdate()
        {
            if (state == PvpState.Loading)
            {
                // Each frame's elapsed milliseconds (for example 16 at 60 fps) feed the 1000 ms
                // refresher. When it returns true, the scene's loading progress is sent.
                if (m_loadingRefresher.Update(Mathf.RoundToInt(Time.deltaTime * 1000)))
                {
                    int sceneLoadingProgress = Singleton<SceneManager>.Inst().LoadingProgress();
                    HttpNetwork.pvp.Communicate(new GMapLoadProgressReport() { value = sceneLoadingProgress });
                }
            }
        }
        private void CloseWhenExcept(Net.ReasonType reason)
        {
            // Closes are ignored when there is no session in progress and when the close reason is
            // normal.
            if (m_state == PvpState.Unknown)
            {
                return;
            }
            if (reason == Net.ReasonType.Norm)
            {
                return;
            }
            switch (m_state)
            {
                case PvpState.Loading:
                    // During loading, the connection is reopened with the same connect report as
                    // Start.
                    HttpNetwork.pvp.Start(addr, CloseWhenExcept);
                    HttpNetwork.pvp.Communicate(new GMapPvpConnectReport() { playerId = AuthModule.MyId(), value = 0 });
                    break;
                case PvpState.Fighting:
                    if (m_battle.running)
                    {
                        HttpNetwork.pvp.Start(addr, CloseWhenExcept);
                        // During a running fight, the reconnect sends the battle's current step id
                        // instead of 0. A fight that is no longer running just stops the
                        // connection.
                        HttpNetwork.pvp.Communicate(new GMapPvpConnectReport() { playerId = AuthModule.MyId(), value = (int)m_battle.stepId });
                    }
                    else
                    {
                        HttpNetwork.pvp.Stop();
                    }
                    break;
                default:
                    HttpNetwork.pvp.Stop();
                    break;
            }
        }
    }
}
