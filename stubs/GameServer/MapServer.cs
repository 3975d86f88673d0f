// Stand-in for the game's PvP map server (see Program.cs): each room is the game's own IFEBattle in
// server mode. A player joins with GMapPvpConnectReport (value 0: from the start, else the step to
// resume after), reports load progress, and sends commands that the battle collects into its
// LockStep frames; a broken link and a reconnect go to the battle as they happen.
using System;
using System.Collections.Generic;
using garderel;
using garderel.vellabex;
using Net;
using Util;

namespace GameServer
{
    class MapServer
    {
        class Room : IHelper
        {
            public MapServer server;
            public IFEBattle battle;
            public bool over;

            public void Kickout(long playerId)
            {
                INetUserToken token;
                if (server.m_tokens.TryGetValue(playerId, out token)) token.CloseSafely();
            }

            public void Send(long playerId, BlockStream bs)
            {
                INetUserToken token;
                if (server.m_tokens.TryGetValue(playerId, out token)) token.Send(bs);
            }

            public void Send(long playerId, byte[] buffer, int offset, int length)
            {
                INetUserToken token;
                if (server.m_tokens.TryGetValue(playerId, out token)) token.Send(buffer, offset, length);
            }

            public void Route2(object proto)
            {
                var no = proto as B2DPvpNotify;
                if (no == null) return;
                Logger.Instance.Info("room " + no.roomId + " " + no.state + " result " + no.result.result + " after " + no.result.time + " s");
                over = true;
            }

            public IProto CreateImpl(long playerId, object proto)
            {
                return new Command { battle = battle, playerId = playerId, proto = proto };
            }
        }

        class Command : IProto
        {
            public IFEBattle battle;
            public long playerId;
            public object proto;

            public void Process()
            {
                if (!ProtoImplsReg.Command(battle, playerId, proto)) Logger.Instance.Warn("not a command " + proto.GetType().Name);
            }
        }

        readonly Server m_server;
        readonly Dictionary<long, Room> m_rooms = new Dictionary<long, Room>();
        readonly Dictionary<long, INetUserToken> m_tokens = new Dictionary<long, INetUserToken>();
        readonly List<Room> m_running = new List<Room>();
        readonly FastRandom m_rand = new FastRandom((uint)Environment.TickCount);
        int m_roomId;

        public MapServer(Server server)
        {
            m_server = server;
        }

        public bool IsFighting(long playerId)
        {
            return m_rooms.ContainsKey(playerId);
        }

        /// <summary>
        /// Opens a room and starts its battle; players join it by connecting. Each plays the starter
        /// soldiers of the global fight params.
        /// </summary>
        public void Open(int gmapdefId, List<Logic.Player> red, List<Logic.Player> blue)
        {
            var players = new List<IPlayer>();
            foreach (var team in new[] { red, blue })
            {
                foreach (var p in team)
                {
                    var pdp = new ProtoDetailPlayer { player = new ProtoPlayer { Id = p.id, name = p.name, avatar = p.icon, lv = 1 }, teamId = team[0].id };
                    for (int i = 0; i < Global.fight.rax.Length; ++i) pdp.soldiers.Add(new ProtoSoldier { mId = Global.fight.rax[i] });
                    players.Add(new Rp { camp = team == red ? Camp.Red : Camp.Blue, pdp = pdp, teamId = team[0].id });
                }
            }

            var room = new Room { server = this };
            room.battle = IFEBattle.Make(room, true, gmapdefId, ++m_roomId, m_roomId, players);
            room.battle.StartFight((int)(m_rand.NextUInt() & 0x7FFFFFFF), (int)DateTime.UtcNow.DayOfWeek);
            foreach (var p in players) m_rooms[p.playerId] = room;
            m_running.Add(room);
        }

        public void Receive(INetUserToken token, object proto)
        {
            Room room;
            var connect = proto as GMapPvpConnectReport;
            long playerId = connect != null ? connect.playerId : token.playerId;
            if (!m_rooms.TryGetValue(playerId, out room))
            {
                token.CloseSafely();
                return;
            }
            if (connect != null)
            {
                token.BindPlayer(playerId);
                m_tokens[playerId] = token;
                room.battle.OnReconnect(playerId, connect.value);
            }
            else if (proto is GMapLoadProgressReport)
            {
                room.battle.UpdateLoadProgress(playerId, ((GMapLoadProgressReport)proto).value);
            }
            else if (ProtoLocker.IsLocked(proto))
            {
                room.battle.CollectStep(playerId, proto);
            }
            else if (!ProtoImplsReg.Command(room.battle, playerId, proto))
            {
                Logger.Instance.Warn("unknown message " + proto.GetType().Name);
            }
        }

        public void Linkbroken(long playerId)
        {
            INetUserToken token;
            Room room;
            if (m_tokens.TryGetValue(playerId, out token) && !token.valid)
            {
                m_tokens.Remove(playerId);
                if (m_rooms.TryGetValue(playerId, out room)) room.battle.OnLinkBroken(playerId);
            }
        }

        public void Update(int deltaMs)
        {
            for (int i = m_running.Count - 1; i >= 0; --i)
            {
                var room = m_running[i];
                room.battle.Run(deltaMs);
                if (!room.over) continue;
                m_running.RemoveAt(i);
                foreach (var p in room.battle.players) m_rooms.Remove(p.playerId);
            }
        }
    }
}
