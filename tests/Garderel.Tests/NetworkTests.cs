using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using garderel;
using garderel.archive;
using garderel.vellabex;
using Net;
using Util;
using Xunit;

namespace Garderel.Tests
{
    /// <summary>
    /// The client against the game server stand-in (stubs/GameServer, its own process on a free
    /// port of 127.0.0.1): login and requests to the logic server, a PvP session, and a local fight
    /// through the in-process channel, each through the handlers the boot registers.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "garderel-net-" + Guid.NewGuid().ToString("N"));
        readonly string m_persistent = UnityEngine.Player.persistentDataPath;
        readonly int m_port;
        Process m_server;
        System.Threading.Tasks.Task<string> m_serverLog;

        public NetworkTests()
        {
            Boot.Client();
            UnityEngine.Player.persistentDataPath = m_dir;
            if (GamePath.debug == null) GamePath.Parse(new XMLParser().Parse(File.ReadAllText(Boot.Data("GamePath.xml"))).SelectSingleNode("application"));
            if (SceneManager.Inst() == null) new SceneManager();
            if (GuiManager.Inst() == null) new GuiManager();
            if (DB.Inst() == null) new DB();
            if (Login.Inst() == null) new Login();
            StateManager.Inst()?.Destroy();
            new StateManager(Login.Inst(), DB.Inst());
            ProtoImpls.manager.Unregister();
            ProtoImplsReg.Register();

            var udp = new System.Net.Sockets.UdpClient(0);
            m_port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            udp.Close();
            GamePath.debug.logicURL = "127.0.0.1:" + m_port;
            StartServer();
        }

        public void Dispose()
        {
            HttpNetwork.http.StopGame();
            HttpNetwork.www.StopGame();
            HttpNetwork.pvp.Stop();
            DB.Inst().OnMainExit();
            DB.Inst().OnStopGame();
            StateManager.Inst().Destroy();
            ProtoImpls.manager.Unregister();
            StopServer();
            UnityEngine.Player.persistentDataPath = m_persistent;
            if (Directory.Exists(m_dir)) Directory.Delete(m_dir, true);
        }

        void StartServer()
        {
            var start = new ProcessStartInfo("dotnet", "GameServer.dll " + m_port) { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
            m_server = Process.Start(start);
            while (!m_server.StandardOutput.ReadLine().StartsWith("game server on")) { }
            m_serverLog = m_server.StandardOutput.ReadToEndAsync();
        }

        string StopServer()
        {
            if (m_server == null) return "";
            m_server.Kill();
            m_server.WaitForExit();
            m_server = null;
            return m_serverLog.Result;
        }

        // Frames of the player loop (25 ms each, as the player plays them, since the channels count
        // time in frames) with GameManager.Update in them, until the condition holds.
        static bool Pump(Func<bool> until, int ms = 10000)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < ms)
            {
                long start = clock.ElapsedMilliseconds;
                UnityEngine.Player.Frame();
                Util.TimerManager.Inst().Update();
                Util.Coroutine.manager.Update();
                if (until()) return true;
                Thread.Sleep(Math.Max(1, 25 - (int)(clock.ElapsedMilliseconds - start)));
            }
            return false;
        }

        // The Login state with a platform account: from AccountLoginRequest to Main.
        static void LogIn(string account, string name)
        {
            AuthModule.Inst().LoginQQWX(AccountType.ANONYMOUS, account);
            AuthModule.Inst().SetUserInfo(new UserInfo { name = name });
            StateManager.Inst().Change(StateType.Login, 0);
            Assert.True(Pump(() => StateManager.Inst().state == StateType.Main || AuthModule.Inst().state == AuthModule.State.None));
        }

        // The start command with the server running logs an account in, creating its player
        // from the platform's user info, and enters Main; the same account later gets the same player.
        [Fact]
        public void StartLogsInToMain()
        {
            Directory.CreateDirectory(m_dir);
            File.WriteAllText(Path.Combine(m_dir, "PlayerPrefs.json"), "{\"account\":\"{\\\"type\\\":0,\\\"openId\\\":\\\"alice\\\",\\\"userInfo\\\":{\\\"name\\\":\\\"Alice\\\"}}\"}");
            File.WriteAllText(Path.Combine(m_dir, "GamePath.xml"), File.ReadAllText(Boot.Data("GamePath.xml")).Replace("127.0.0.1:5600", "127.0.0.1:" + m_port));
            foreach (var f in Directory.GetFiles(Boot.Data(""))) if (!f.EndsWith("GamePath.xml")) File.Copy(f, Path.Combine(m_dir, Path.GetFileName(f)));
            Directory.CreateDirectory(Path.Combine(m_dir, "tables"));
            foreach (var f in Directory.GetFiles(Boot.Data("tables"))) File.Copy(f, Path.Combine(m_dir, "tables", Path.GetFileName(f)));
            for (int run = 0; run < 2; ++run)
            {
                var start = new ProcessStartInfo("dotnet", "UnityPlayer.dll 80") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
                start.Environment["GARDEREL_PERSISTENT_DATA"] = m_dir;
                start.Environment["GARDEREL_STREAMING_ASSETS"] = m_dir;
                using (var p = Process.Start(start))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    Assert.True(p.WaitForExit(60000));
                    Assert.Contains("state Login -> Main", output);
                    Assert.Contains("player 10001 Alice", output);
                    Assert.Equal(run == 0, output.Contains("PlayerCreateResponse"));
                }
            }
        }

        // Requests and replies through HttpWWW and HttpUxp: each HTTP reply is decoded alone;
        // requests made while one is pending are queued and answered, except one of a kind that is
        // already waiting.
        [Fact]
        public void RequestsQueueAndReplyOverHttpAndUxp()
        {
            HttpNetwork.www.StartGame("http://127.0.0.1:" + m_port + "/", code => Assert.Fail("www closed " + code));
            foreach (var account in new[] { "carol", "dave" })
            {
                HttpNetwork.www.Communicate(new AccountLoginRequest { account = account });
                Assert.True(Pump(() => !HttpNetwork.www.IsSending()));
                Assert.Equal(account, AuthModule.Inst().authResult);
            }

            LogIn("bob", "Bob");
            Assert.Equal(StateType.Main, StateManager.Inst().state);
            Assert.Equal("Bob", AuthModule.Inst().player.name);
            Assert.Equal("127.0.0.1:" + m_port, AuthModule.Inst().addr);
            HttpNetwork.http.Communicate(new ArchiveRequest { utcMs = 1, data = new byte[] { 1 } });
            HttpNetwork.http.Communicate(new GSrvPvpRequest { type = TeamOpType.Create, param = 3 });
            HttpNetwork.http.Communicate(new GSrvPvpRequest { type = TeamOpType.PrepareConfirm });
            Assert.True(Pump(() => !HttpNetwork.http.IsSending()));
            Assert.Equal(PvpState.Teaming, MMOWatcher.Inst().state);
            Assert.Equal("Bob", MMOWatcher.Inst().FindPPlayer(AuthModule.MyId()).player.name);
            Assert.False(MMOWatcher.Inst().FindPPlayer(AuthModule.MyId()).confirm);
            HttpNetwork.http.Communicate(new GSrvPvpRequest { type = TeamOpType.PrepareConfirm });
            Assert.True(Pump(() => MMOWatcher.Inst().state == PvpState.Matching));
        }

        // Error paths: a rejected login, a request the server does not know, and the server going
        // away each end the session and return to Login with the reason.
        [Fact]
        public void FailuresReturnToLoginWithTheReason()
        {
            LogIn("", "Nobody");
            Assert.Equal(StateType.Login, StateManager.Inst().state);
            Assert.Equal((int)AccountLoginResponse.Result.NotExistOrMissPwd, StateManager.Inst().value);

            LogIn("erin", "Erin");
            HttpNetwork.http.Communicate(new GuideFinishRequest());
            Assert.True(Pump(() => StateManager.Inst().state == StateType.Login));
            Assert.Equal(404, StateManager.Inst().value);
            Assert.Equal(AuthModule.State.None, AuthModule.Inst().state);

            LogIn("erin", "Erin");
            Assert.Equal(StateType.Main, StateManager.Inst().state);
            StopServer();
            HttpNetwork.http.Communicate(new ArchiveRequest());
            Assert.True(Pump(() => StateManager.Inst().state == StateType.Login, 8000));
            Assert.Equal(0, StateManager.Inst().value);
        }

        // A second player speaking the protocol straight over Uxp, as a client's channels do.
        class RawClient
        {
            readonly UxpClient m_uxp = new UxpClient(0);
            readonly BlockStream m_bs = new BlockStream(1024);
            readonly CodeStream m_os;
            long m_timeMs;
            public readonly List<object> got = new List<object>();

            public RawClient(int port)
            {
                m_os = new CodeStream(m_bs);
                m_uxp.Start(7, new IPEndPoint(IPAddress.Loopback, port), reason => { });
            }

            public void Send(object proto)
            {
                m_os.SetLength(0);
                NetHelper.Encode(proto, m_os);
                m_uxp.Send(m_bs);
            }

            public void Logic(object proto)
            {
                var req = new HttpProto();
                req.protos.Add(proto);
                Send(req);
            }

            public void Update()
            {
                var list = m_uxp.Update(m_timeMs += 25);
                foreach (var proto in list)
                {
                    var rsp = proto as HttpProto;
                    if (rsp != null) got.AddRange(rsp.protos);
                    else got.Add(proto);
                }
                list.Clear();
            }
        }

        static FightViewTests.Area FightScene()
        {
            var area = new FightViewTests.Area();
            FightSceneManager.d2Root = area;
            FightSceneManager.Inst().Enter();
            return area;
        }

        static void LeaveFight()
        {
            UnityEngine.Time.timeScale = 1;
            FightSceneManager.Inst().Leave();
            FightSceneManager.d2Root = null;
            MMOWatcher.Inst().Stop();
        }

        // Two players in one PvP room on the server: each teams and confirms, the teams are
        // matched, the client loads with its progress reported and fights on the server's frames,
        // which reach the other player too; the link breaks mid-match and the client reconnects and
        // resyncs; a command reaches both; a surrender ends the match with the result reported on
        // the client and on the server, the client's state checked against every frame.
        [Fact]
        public void PvpRoomFightsOnTheServersFrames()
        {
            var errors = new Recorder();
            new Logger(errors, LogLevel.Error | LogLevel.Fatal);
            var states = new List<PvpState>();
            Action onState = () => { if (states.Count == 0 || states[states.Count - 1] != MMOWatcher.Inst().state) states.Add(MMOWatcher.Inst().state); };
            IFEBattle result = null;
            Action<IFEBattle> onResult = it => result = it;
            MMOWatcher.Inst().onStateSync.Add(onState);
            FightSceneManager.Inst().onResult.Add(onResult);
            var fsm = FightSceneManager.Inst();
            var other = new RawClient(m_port);
            try
            {
                LogIn("frank", "Frank");
                other.Logic(new AccountLoginRequest { account = "gina" });
                other.Logic(new PlayerCreateRequest { account = "gina", name = "Gina" });
                other.Logic(new LoginRequest { account = "gina" });
                HttpNetwork.http.Communicate(new GSrvPvpRequest { type = TeamOpType.Create, param = 3 });
                Assert.True(Pump(() => { other.Update(); return MMOWatcher.Inst().state == PvpState.Teaming && other.got.OfType<PlayerNotify>().Any(); }));
                long gina = other.got.OfType<PlayerNotify>().Single().playerId;
                HttpNetwork.http.Communicate(new GSrvPvpRequest { type = TeamOpType.PrepareConfirm });
                Assert.True(Pump(() => MMOWatcher.Inst().state == PvpState.Matching));
                other.Logic(new GSrvPvpRequest { type = TeamOpType.Create, param = 3 });
                other.Logic(new GSrvPvpRequest { type = TeamOpType.PrepareConfirm });
                Assert.True(Pump(() => { other.Update(); return other.got.OfType<GSrvPvpResponse>().Count() == 2; }));

                var area = FightScene();
                MMOWatcher.Inst().RecoverPvp(AuthModule.Inst().addr);
                MMOWatcher.Inst().Start();
                other.Send(new GMapPvpConnectReport { playerId = gina, value = 0 });
                bool loaded = false;
                Func<int, bool> fightTo = step => Pump(() =>
                {
                    other.Update();
                    if (!loaded && other.got.OfType<GMapPvpLoadNotify>().Any()) { loaded = true; other.Send(new GMapLoadProgressReport { value = 100 }); }
                    return fsm.valid && fsm.mod.stepId >= step;
                }, 15000);
                Assert.True(fightTo(20));
                Assert.Equal(new[] { PvpState.Teaming, PvpState.Matching, PvpState.Loading, PvpState.Fighting }, states.Take(4));
                Assert.Equal(Camp.Red, MMOWatcher.Inst().Me().camp);
                Assert.Contains(area.made, go => go.name == "m_blood04");

                // The callback the Uxp client calls when its link breaks.
                typeof(MMOWatcher).GetMethod("CloseWhenExcept", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MMOWatcher.Inst(), new object[] { ReasonType.Error });
                Assert.True(fightTo(fsm.mod.stepId + 20));
                HttpNetwork.pvp.Communicate(new GMapRaxPlaceReport { idx = 0, coord = 201 });
                Assert.True(Pump(() => { other.Update(); return fsm.mod.raxes.Exists(it => it.coord == 201 && it.owner.playerId == AuthModule.MyId()); }));
                HttpNetwork.pvp.Communicate(new GMapPvpSurrenderReport());
                Assert.True(Pump(() => { other.Update(); return result != null; }));

                var frames = other.got.OfType<LockStep>().ToList();
                Assert.Contains(frames, it => it.steps.Any(s => s.playerId == AuthModule.MyId() && s.protos[0] is GMapRaxPlaceReport));
                var last = frames.Find(it => it.steps.Any(s => s.protos[0] is GMapPvpSurrenderReport));
                // The surrender lands in its frame's step and the match ends in the step after it.
                Assert.Equal(last.stepId + 1, result.stepId);
                Assert.Equal(PlayerResult.Lose, IFEBattle.GetResult(result.result, Camp.Red));
                Assert.DoesNotContain("Enot sync", errors.lines);
                Assert.Contains("result " + (int)CombatResult.Blue, StopServer());
            }
            finally
            {
                new Logger(null, LogLevel.Warn | LogLevel.Error | LogLevel.Fatal);
                MMOWatcher.Inst().onStateSync.Rmv(onState);
                FightSceneManager.Inst().onResult.Rmv(onResult);
                LeaveFight();
            }
        }

        // A local fight against the machine, listed first: PveSync loads it through the
        // in-process channel, the load report starts it as the map server would, the player's
        // command reaches the battle through the channel, and a surrender ends it with the result
        // reported.
        [Fact]
        public void LocalFightRunsThroughTheInProcessChannel()
        {
            IFEBattle result = null;
            Action<IFEBattle> onResult = it => result = it;
            var fsm = FightSceneManager.Inst();
            fsm.onResult.Add(onResult);
            AuthModule.Inst().PlayerSync(new garderel.Player { id = 11, name = "p11" });
            try
            {
                FightScene();
                var me = new GMapPvpLoadNotify.Pdp { camp = (int)Camp.Blue, pdp = new ProtoDetailPlayer { player = new ProtoPlayer { Id = 11, name = "p11" } } };
                me.pdp.soldiers.Add(new ProtoSoldier { mId = 1001 });
                var machine = new GMapPvpLoadNotify.Pdp { camp = (int)Camp.Red, robot = new GMapPvpLoadNotify.Robot { uId = 22, mId = 1 } };
                fsm.PveSync(1, new List<GMapPvpLoadNotify.Pdp> { machine, me });
                Assert.Equal(PvpState.Loading, MMOWatcher.Inst().state);
                Assert.True(Pump(() => MMOWatcher.Inst().state == PvpState.Fighting));
                Assert.False(HttpNetwork.pvp.IsNet);
                UnityEngine.Time.timeScale = 1000;
                Assert.True(Pump(() => fsm.mod.stepId > 0));
                HttpNetwork.pvp.Communicate(new GMapRaxPlaceReport { idx = 0, coord = 101 });
                Assert.Contains(fsm.mod.raxes, it => it.coord == 101 && it.owner.playerId == 11);
                HttpNetwork.pvp.Communicate(new GMapPvpSurrenderReport());
                Assert.True(Pump(() => result != null));
                Assert.Equal(PlayerResult.Lose, IFEBattle.GetResult(result.result, Camp.Blue));
            }
            finally
            {
                fsm.onResult.Rmv(onResult);
                LeaveFight();
            }
        }
    }
}
