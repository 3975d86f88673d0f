using System;
using System.Collections;
using Net;
using garderel.archive;

namespace garderel.vellabex
{
    /// <summary>
    /// The handlers for the messages that reach the client's own code, registered with
    /// ProtoImpls.manager at boot. Messages whose receiver is a script get their handler from the
    /// script package.
    /// </summary>
    public static class ProtoImplsReg
    {
        private class Impl : IProto
        {
            public Action act;
            public void Process() { act(); }
        }

        private static void Reg<T>(Action<T, long> act)
        {
            ProtoImpls.manager.Register(typeof(T), (proto, arg) => new Impl { act = () => act((T)proto, (long)arg) });
        }

        public static void Register()
        {
            // Logic server: login and the player
            Reg<AccountLoginResponse>((rsp, _) => Login.OnAccountLogin(rsp));
            Reg<LoginResponse>((rsp, _) => Login.OnLogin(rsp));
            Reg<PlayerCreateResponse>((rsp, _) => Login.OnPlayerCreate(rsp));
            Reg<PlayerNotify>((no, _) => Login.OnPlayer(no));
            // The notice carries no version: the copy the server kept counts as the newer one.
            Reg<ArchiveNotify>((no, _) => DB.Inst().Sync(long.MaxValue, no.data));
            Reg<ArchiveResponse>((rsp, _) => { });
            Reg<GSrvPvpResponse>((rsp, _) => { });
            Reg<GDnsRoomInfoNotify>((no, _) => MMOWatcher.Inst().PrepareSync(no));

            // PvP map server, or the in-process channel for a local fight
            Reg<GMapPvpLoadNotify>((no, _) => MMOWatcher.Inst().LoadSync(no));
            Reg<GMapGameStartNotify>((no, _) => FightSceneManager.Inst().StartFight(no, it => it));
            Reg<LockStep>((step, _) =>
            {
                // The channel frees the step once this returns, so the queue keeps a copy; a local
                // fight runs its own steps and takes none.
                if (!HttpNetwork.pvp.IsNet) return;
                var copy = new LockStep();
                copy.Swap(step);
                FightSceneManager.Inst().Receive(copy);
            });
            Reg<LockStepReconnect>((rc, _) => FightSceneManager.Inst().Reconnecting(rc.steps));
            Reg<GMapChatNotify>((no, _) => FightSceneManager.Inst().onTalk.Fire(no.talkerId, no.emotionId));
            Reg<B2DPvpNotify>((no, _) => FightSceneManager.Inst().OnNotifyFightResult());
            Reg<GMapLoadProgressReport>((report, playerId) =>
            {
                // Only a local fight reports to this side; once loaded it starts as the map server
                // would start it.
                var me = MMOWatcher.Inst().Me();
                me.SetLoadProgress(report.value);
                if (me.loadProgress >= 100)
                    HttpNetwork.pvp.local.Send(new GMapGameStartNotify { randSeed = (int)(Framework.rand.NextUInt() & 0x7FFFFFFF), dayOfWeek = (int)DateTime.UtcNow.DayOfWeek });
            });
            foreach (var type in new Type[] { typeof(GMapChatReport), typeof(GMapRaxPlaceReport), typeof(GMapRaxDestroyReport), typeof(GMapSkillCastReport), typeof(GMapCardFixReport),
                typeof(GMapOpenEventReport), typeof(GMapCloseEventReport), typeof(GMapCardRefreshReport), typeof(GMapHeroBuyReport),
                typeof(GMapHeroSkillCastReport), typeof(GMapPvpSurrenderReport) })
            {
                ProtoImpls.manager.Register(type, (proto, arg) => new Impl { act = () => Command(FightSceneManager.Inst().mod, (long)arg, proto) });
            }
        }

        /// <summary>
        /// Runs a player's in-match command on a battle: the lock-step reports and chat. Returns
        /// false for any other message.
        /// </summary>
        public static bool Command(IFEBattle battle, long playerId, object proto)
        {
            switch (proto)
            {
                case GMapRaxPlaceReport r: battle.RaxPlace(playerId, r.idx, r.coord); break;
                case GMapRaxDestroyReport r: battle.RaxDestroy(playerId, r.coord); break;
                case GMapSkillCastReport r: battle.CastSki(playerId, r.idx, r.coord, r.skiOpt); break;
                case GMapCardFixReport r: battle.CardFix(playerId, r.idx); break;
                case GMapOpenEventReport r: battle.OpenEvent(playerId, r.idx); break;
                case GMapCloseEventReport r: battle.CloseEvent(playerId, r.idx, r.option); break;
                case GMapCardRefreshReport r: battle.CardRefresh(playerId); break;
                case GMapHeroBuyReport r: battle.BuyHero(playerId, r.mId); break;
                case GMapHeroSkillCastReport r: battle.CastHeroSkill(playerId, r.skiId); break;
                case GMapPvpSurrenderReport r: battle.Surrender(playerId); break;
                case GMapChatReport r: battle.Talk(playerId, r.emotionId); break;
                default: return false;
            }
            return true;
        }
    }
}
