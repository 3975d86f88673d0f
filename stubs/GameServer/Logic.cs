// Stand-in for the game's logic server (see Program.cs): accounts, players, archives and PvP teams,
// kept in memory while the process runs.
using System;
using System.Collections.Generic;
using garderel.vellabex;
using Net;
using Util;

namespace GameServer
{
    class Logic
    {
        public class Player
        {
            public long id;
            public string account, name, icon;
            public long onlineTime, loginAt;
            public byte[] archive;
        }

        class Team
        {
            public int gmapdefId;
            public long startMs;
            public bool matching;
            public List<Player> members = new List<Player>();
            public List<long> prepares = new List<long>();
        }

        readonly Server m_server;
        readonly string m_addr;
        readonly Dictionary<string, Player> m_accounts = new Dictionary<string, Player>();
        readonly Dictionary<long, Player> m_players = new Dictionary<long, Player>();
        readonly Dictionary<long, INetUserToken> m_online = new Dictionary<long, INetUserToken>();
        readonly List<Team> m_teams = new List<Team>();

        public Logic(Server server, string addr)
        {
            m_server = server;
            m_addr = addr;
        }

        static long NowMs { get { return (long)(DateTime.UtcNow - TimerManager.twepoch).TotalMilliseconds; } }

        /// <summary>
        /// Answers one request into replies; false for a message that is not a logic request. The
        /// token is null for a request over HTTP, which has no session.
        /// </summary>
        public bool Request(INetUserToken token, object proto, List<object> replies)
        {
            Player me = null;
            if (token != null) m_players.TryGetValue(token.playerId, out me);
            switch (proto)
            {
                case AccountLoginRequest req:
                    if (string.IsNullOrEmpty(req.account))
                    {
                        replies.Add(new AccountLoginResponse { ret = AccountLoginResponse.Result.NotExistOrMissPwd });
                        break;
                    }
                    if (!m_accounts.ContainsKey(req.account)) m_accounts.Add(req.account, null);
                    replies.Add(new AccountLoginResponse { ret = AccountLoginResponse.Result.Norm, account = req.account, ipAddr = m_addr, srvId = 1 });
                    break;
                case LoginRequest req:
                    Login(token, req, replies);
                    break;
                case PlayerCreateRequest req:
                    replies.Add(new PlayerCreateResponse { ret = Create(req), name = req.name });
                    break;
                case ArchiveRequest req:
                    if (me != null) me.archive = req.data;
                    replies.Add(new ArchiveResponse { ret = me != null ? 0 : 1 });
                    break;
                case GSrvPvpRequest req:
                    replies.Add(new GSrvPvpResponse { ret = me != null ? Pvp(me, req) : 1 });
                    break;
                default:
                    return false;
            }
            return true;
        }

        void Login(INetUserToken token, LoginRequest req, List<object> replies)
        {
            Player p;
            if (req.account == null || !m_accounts.TryGetValue(req.account, out p))
            {
                replies.Add(new LoginResponse { ret = 1 });
                return;
            }
            if (p == null)
            {
                replies.Add(new LoginResponse { ret = 0, status = LoginResponse.Result.NeedPlayer });
                return;
            }
            if (token != null)
            {
                token.BindPlayer(p.id);
                m_online[p.id] = token;
            }
            p.loginAt = NowMs / 1000;
            replies.Add(new LoginResponse { ret = 0, status = LoginResponse.Result.Normal, value = p.id, recoverPvp = m_server.map.IsFighting(p.id) });
            replies.Add(new PlayerNotify { playerId = p.id, name = p.name, icon = p.icon, onlineTime = p.onlineTime, loginAt = p.loginAt });
            if (p.archive != null) replies.Add(new ArchiveNotify { data = p.archive });
        }

        int Create(PlayerCreateRequest req)
        {
            Player p;
            if (req.account == null || !m_accounts.TryGetValue(req.account, out p)) return 1;
            if (p != null) return 2;
            if (string.IsNullOrEmpty(req.name) || new List<Player>(m_accounts.Values).Exists(it => it != null && it.name == req.name)) return 3;
            p = new Player { id = 10001 + m_players.Count, account = req.account, name = req.name, icon = req.icon };
            m_accounts[req.account] = p;
            m_players.Add(p.id, p);
            return 0;
        }

        public void Linkbroken(long playerId)
        {
            INetUserToken token;
            if (m_online.TryGetValue(playerId, out token) && !token.valid)
            {
                m_online.Remove(playerId);
                m_players[playerId].onlineTime += NowMs / 1000 - m_players[playerId].loginAt;
            }
        }

        /// <summary>
        /// Teams: Create (param: the gmapdef), Join (param: the leader), QuitPvp, PrepareConfirm and
        /// PrepareCancel. When every member has confirmed the team is matching, and two matching
        /// teams of the same gmapdef open a room on the map server, the first Red, the second Blue.
        /// </summary>
        int Pvp(Player me, GSrvPvpRequest req)
        {
            var team = m_teams.Find(it => it.members.Contains(me));
            bool matching = team != null && team.matching;
            switch (req.type)
            {
                case TeamOpType.Create:
                    if (team != null || CSingleton<garderel.tab.gmapdef>.Inst().Find((int)req.param) == null) return 2;
                    team = new Team { gmapdefId = (int)req.param, startMs = NowMs };
                    team.members.Add(me);
                    m_teams.Add(team);
                    break;
                case TeamOpType.Join:
                    if (team != null) return 2;
                    team = m_teams.Find(it => it.members[0].id == req.param && !it.matching);
                    if (team == null) return 3;
                    team.members.Add(me);
                    break;
                case TeamOpType.QuitPvp:
                    if (team == null) return 3;
                    team.members.Remove(me);
                    team.prepares.Remove(me.id);
                    team.matching = false;
                    if (team.members.Count == 0) m_teams.Remove(team);
                    break;
                case TeamOpType.PrepareConfirm:
                case TeamOpType.PrepareCancel:
                    if (team == null) return 3;
                    team.prepares.Remove(me.id);
                    if (req.type == TeamOpType.PrepareConfirm) team.prepares.Add(me.id);
                    team.matching = team.prepares.Count == team.members.Count;
                    break;
                default:
                    return 4;
            }
            bool confirm = req.type == TeamOpType.PrepareConfirm || req.type == TeamOpType.PrepareCancel;
            if (team.members.Count > 0) Notify(team, confirm && matching == team.matching ? NotifyAction.Up : NotifyAction.Sy);
            if (team.matching) Match(team);
            return 0;
        }

        void Notify(Team team, NotifyAction act)
        {
            var no = new GDnsRoomInfoNotify
            {
                act = act,
                state = team.matching ? GDnsRoomInfoNotify.State.stMatching : GDnsRoomInfoNotify.State.stTeaming,
                gmapdefId = team.gmapdefId,
                usedTimeSec = (int)((NowMs - team.startMs) / 1000),
            };
            for (int i = 0; i < team.members.Count; ++i)
            {
                var p = team.members[i];
                no.tplayers.Add(new GDnsRoomInfoNotify.TeamPlayer { leader = team.members[0].id, player = new ProtoPlayer { Id = p.id, name = p.name, avatar = p.icon, lv = 1 } });
            }
            no.prepares.AddRange(team.prepares);
            for (int i = 0; i < team.members.Count; ++i)
            {
                INetUserToken token;
                if (m_online.TryGetValue(team.members[i].id, out token)) m_server.Send(token, no);
            }
        }

        void Match(Team team)
        {
            var other = m_teams.Find(it => it != team && it.matching && it.gmapdefId == team.gmapdefId);
            if (other == null) return;
            m_teams.Remove(team);
            m_teams.Remove(other);
            m_server.map.Open(team.gmapdefId, other.members, team.members);
        }
    }
}
