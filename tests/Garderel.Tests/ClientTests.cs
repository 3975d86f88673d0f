/*
 * Runs client code inside the test process. The constructor boots the engine and creates each
 * shared manager only when its Inst() is null. Frame advances one player frame and then pumps
 * timers and coroutines by hand, and Play repeats Frame until a condition holds. The tests cover a
 * scene switch behind a frame class from this very assembly, touch and button handlers, avatar
 * downloads from a local HTTP listener, and QQ and WeChat login messages. Managers carry over
 * between tests, so each test undoes the static state it changes: log callbacks, event
 * subscribers, platform and data path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using garderel;
using garderel.LSharpScript;
using garderel.ui;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Player = UnityEngine.Player;

/// <summary>
/// A script frame: ClientTests loads this assembly as the game loads its script dll.
/// </summary>
public class LoadingFrame
{
    /// <summary>
    /// Records every lifecycle call in order, so one string from Calls can check the whole
    /// sequence, including repeats.
    /// </summary>
    readonly List<string> m_calls = new List<string>();
    public void OnInitialize(BehaviorWrapper api) { m_calls.Add("init " + api.name); }
    public void OnShow() { m_calls.Add("show"); }
    public void OnHide() { m_calls.Add("hide"); }
    /// <summary>
    /// The time is added by string concatenation, and the test builds its expected text the same
    /// way, so both sides format the float alike.
    /// </summary>
    public void HideAtTime(float time) { m_calls.Add("hide at " + time); }
    public string Calls() { return string.Join(", ", m_calls); }
}

namespace Garderel.Tests
{
    /// <summary>
    /// Scene loading, GUI frames, touch and buttons, avatars, QQ/WeChat login.
    /// </summary>
    public class ClientTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one; an existing
        /// manager is kept, and a new one is made only when Inst() gives null.
        /// </summary>
        public ClientTests()
        {
            Boot.Init();
            if (Util.TimerManager.Inst() == null) new Util.TimerManager();
            if (MusicManager.Inst() == null) new MusicManager();
            if (BundleManager.Inst() == null) new BundleManager();
            if (DownloadManager.Inst() == null) new DownloadManager();
        }

        // One frame as the player plays it with GameManager.Update in it.
        static void Frame()
        {
            Player.Frame();
            // Timers and coroutines advance only here, so anything scheduled through them moves on
            // only when a test calls Frame.
            Util.TimerManager.Inst().Update();
            Util.Coroutine.manager.Update();
        }

        static void Play(Func<bool> until)
        {
            // Checks the condition before every frame and sleeps 5 ms between frames, with a
            // five-second wall-clock limit; the assert after the loop turns a timeout into a
            // failed test rather than a hang.
            for (var end = DateTime.UtcNow.AddSeconds(5); !until() && DateTime.UtcNow < end; System.Threading.Thread.Sleep(5)) Frame();
            Assert.True(until());
        }

        /// <summary>
        /// Preparation coroutine for the scene root; because of the yield, the terrain child is
        /// only added if the loading code keeps stepping the coroutine after Begin.
        /// </summary>
        static IEnumerator Prepare(GameObject root)
        {
            yield return null;
            new GameObject("terrain").transform.parent = root.transform;
        }

        // A scene switch through LoadingManager shows the script loading frame, prepares the
        // scene's root, ends the switch and tells the frame when to hide.
        [Fact]
        public void SceneSwitchBehindScriptLoadingFrame()
        {
            // Loads this test assembly into the script VM in interpret mode, which is how the
            // LoadingFrame class at the top can be shown under the name "LoadingFrame".
            VM.CuaEntry.Load(VM.CuaEntry.AssemblyType.Interpret, File.ReadAllBytes(typeof(ClientTests).Assembly.Location));
            var gui = GuiManager.Inst() ?? new GuiManager();
            var scenes = SceneManager.Inst() ?? new SceneManager();
            var loading = new LoadingManager();
            bool done = false;
            loading.Begin("pvp1", Prepare, true, () => done = true);
            // Checked straight after Begin, before any frame: the switch has started and the
            // loading frame is already on screen.
            Assert.True(loading.IsSwitching() && gui.IsShown("LoadingFrame"));
            Play(() => done);
            // The expected hide time is 0.5 s after the frame in which the callback set done; it
            // is read before any further Frame, so Time.time still matches that frame.
            float hideAt = Time.time + 0.5f;
            var root = scenes.root;
            // Once done, the root carries the scene name, the prepared terrain is its first child,
            // and progress reads 100.
            Assert.Equal(("pvp1", "terrain", 100), (root.name, root.transform.GetChild(0).name, scenes.LoadingProgress()));
            // Setting done does not end the switch; it stays active until the frame has been told
            // when to hide, which the next Play waits for.
            Assert.True(loading.IsSwitching());
            Play(() => !loading.IsSwitching());
            // Showing the frame again returns a frame that was already initialized: the expected
            // calls hold one "init" but three "show"s, the last from this call and followed by the
            // hide below.
            var frame = (LSharpFrame)gui.ShowFrame("LoadingFrame", null);
            gui.HideFrame(frame);
            // CarefullyInvoke runs the script's Calls method by name, and the result is the record
            // kept in m_calls.
            Assert.Equal("init LoadingFrame, show, show, hide at " + hideAt + ", show, hide", frame.CarefullyInvoke("Calls"));
            // After SubLeave, one frame is enough to destroy the scene root; a destroyed Unity
            // object converts to false.
            loading.SubLeave();
            Frame();
            Assert.False(root);
        }

        /// <summary>
        /// Only down, up, click and stationary are recorded, so the other callbacks cannot change
        /// the expected list.
        /// </summary>
        class Touches : ITouchMessage
        {
            public readonly List<string> got = new List<string>();
            public void OnPointerClick(PointerEventData ev) { got.Add("click"); }
            public void OnPointerDown(PointerEventData ev) { got.Add("down"); }
            public void OnPointerUp(PointerEventData ev) { got.Add("up"); }
            public void OnPointerExit(PointerEventData ev) { }
            public void OnBeginDrag(PointerEventData ev) { }
            public void OnDrag(PointerEventData ev) { }
            public void OnEndDrag(PointerEventData ev) { }
            /// <summary>
            /// The x position is recorded to check that the event data of the press is passed on to
            /// stationary calls.
            /// </summary>
            public void OnStationary(PointerEventData ev) { got.Add("stationary " + ev.position.x); }
        }

        // As the event system does: every handler of the event on the object gets it.
        static void Raise<T>(GameObject go, Action<T> handle)
        {
            // GetComponents<T> returns every component implementing the interface, so this skips
            // raycasting and calls the handlers directly.
            foreach (var h in go.transform.GetComponents<T>()) handle(h);
        }

        // A press held on a touch frame reaches its message as down, then stationary every frame
        // from 0.3 s until the release; a button press plays its tween, the click its sound, and the
        // release puts the tween back.
        [Fact]
        public void TouchAndButtonClickReachTheirHandlers()
        {
            var gui = GuiManager.Inst() ?? new GuiManager();
            var touch = gui.ShowFrame<TouchMessageFrame>();
            var touches = new Touches();
            // The message is set after the frame is shown, and it is the only object receiving the
            // frame's callbacks.
            touch.message = touches;
            var ev = new PointerEventData { position = new Vector2(12, 34) };
            Raise<IPointerDownHandler>(touch.gameObject, h => h.OnPointerDown(ev));
            // The press time is real time, since the 0.3 s threshold is checked against
            // realtimeSinceStartup.
            float pressed = Time.realtimeSinceStartup;
            // More than two entries means down plus at least two stationary calls; the next assert
            // shows the first one came more than 0.3 s after the press.
            Play(() => touches.got.Count > 2);
            Assert.True(Time.realtimeSinceStartup > pressed + 0.3f);
            Raise<IPointerUpHandler>(touch.gameObject, h => h.OnPointerUp(ev));
            Raise<IPointerClickHandler>(touch.gameObject, h => h.OnPointerClick(ev));
            // One more frame after the release, so any stationary call after up would appear in
            // the list; the expected list ends with up and click.
            Frame();
            Assert.Equal(new[] { "down", "stationary 12", "stationary 12", "up", "click" }, touches.got);
            gui.HideFrame(touch);

            var go = new GameObject("ok");
            // The tween needs a renderer to tint; here it goes from white to green in 0.1 s.
            var render = go.AddComponent<Renderer>();
            var tween = go.AddComponent<TweenColor>();
            (tween.from, tween.to, tween.duration) = (Color.white, Color.green, 0.1f);
            // A clip with zero samples is enough, because the test observes the click through the
            // "[sound] click" log line and not through audio.
            go.AddComponent<ButtonClick>().clip = AudioClip.Create("click", 0, 1, 16000, false);
            var logs = new List<string>();
            Application.LogCallback log = (text, _, _) => logs.Add(text);
            Application.logMessageReceived += log;
            try
            {
                Raise<IPointerDownHandler>(go, h => h.OnPointerDown(ev));
                // A tween factor of 1 means the press played the tween to its end, which leaves
                // the material green.
                Play(() => tween.tweenFactor == 1);
                Assert.Equal(Color.green, render.material.color);
                Raise<IPointerUpHandler>(go, h => h.OnPointerUp(ev));
                Raise<IPointerClickHandler>(go, h => h.OnPointerClick(ev));
                // Checked without another frame, so the release sets the color back to white at
                // once.
                Assert.Equal(Color.white, render.material.color);
                // Exactly one log line: down and up log nothing, and the click logs its clip's
                // name.
                Assert.Equal(new[] { "[sound] click" }, logs);
            }
            finally
            {
                // Unsubscribed in finally so later tests' logs are not gathered here.
                Application.logMessageReceived -= log;
                UnityEngine.Object.Destroy(go);
            }
        }

        // Avatars download one at a time from their addresses on this machine: a player's avatar
        // is read once and then served from the cache; a failed download reads nothing and is tried
        // again when asked again.
        [Fact]
        public void AvatarsDownloadedOnceThenCached()
        {
            // Port 0 makes the OS choose a free port; the probe is stopped at once so the
            // HttpListener can bind that port.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var http = new HttpListener();
            http.Prefixes.Add(url);
            http.Start();
            var asked = new List<string>();
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                // Response.Close runs as the loop step after each request; once http.Stop is
                // called, GetContext throws HttpListenerException and the worker returns.
                for (HttpListenerContext ctx; http.IsListening; ctx.Response.Close())
                {
                    try { ctx = http.GetContext(); } catch (HttpListenerException) { return; }
                    // Locked because the test thread reads the same list inside Play.
                    lock (asked) asked.Add(ctx.Request.Url.AbsolutePath);
                    // Only /7.png gets a success status; every other path gets 404 with the same
                    // four-byte body.
                    ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/7.png" ? 200 : 404;
                    ctx.Response.OutputStream.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
                }
            });
            var avatars = PlayerAvatarManager.Inst() ?? new PlayerAvatarManager();
            var read = new List<(long id, Texture2D tex)>();
            Action<long, Texture2D> onRead = (id, tex) => read.Add((id, tex));
            avatars.onRead.Add(onRead);
            avatars.StartGame();
            try
            {
                avatars.QueryAndCache(7, url + "7.png");
                avatars.QueryAndCache(7, url + "7.png");
                avatars.QueryAndPersist(8, url + "8.png");
                avatars.QueryAndCache(9, "");
                // Two requests mean 7 was fetched once, even though it was asked for twice, and 8
                // once; player 9 has an empty address and causes no request.
                Play(() => { lock (asked) return asked.Count == 2; });
                // One more frame before checking reads, after the worker has answered both
                // requests.
                Frame();
                // Only 7 is read: the 404 for 8 produces no onRead call, and the texture is named
                // after its address.
                Assert.Equal((7, url + "7.png"), (Assert.Single(read).id, read[0].tex.name));
                avatars.QueryAndCache(7, url + "7.png");
                // The third query for 7 triggers a second onRead with the same texture object,
                // taken from the cache with no request.
                Assert.Same(read[0].tex, read[1].tex);
                avatars.QueryAndCache(8, url + "8.png");
                Play(() => { lock (asked) return asked.Count == 3; });
                // 8 failed before, so asking again causes a third request to the same path.
                Assert.Equal(new[] { "/7.png", "/8.png", "/8.png" }, asked);
                // The retried 8 fails again, so the read count stays at 2.
                Assert.Equal(2, read.Count);
                Assert.Equal("avatar" + EX.PNG, PlayerAvatarManager.defaultTex.name);
            }
            finally
            {
                // Undone in finally; http.Stop also ends the worker thread through the exception
                // in GetContext.
                avatars.StopGame();
                avatars.onRead.Rmv(onRead);
                http.Stop();
            }
        }

        // On Android, QQ and WeChat logins answer as messages to the receiver object, as the
        // Java plugins send them; what they give reaches the account as the login script hands it on.
        [Fact]
        public void QQAndWeChatLoginsReachTheAccount()
        {
            // The static platform and data path are saved for the finally block; the data path
            // points at a new temporary folder that is deleted afterwards.
            var (platform, persistent) = (Player.platform, Player.persistentDataPath);
            Player.platform = RuntimePlatform.Android;
            Player.persistentDataPath = Path.Combine(Path.GetTempPath(), "garderel-qqwx-" + Guid.NewGuid().ToString("N"));
            var auth = AuthModule.Inst() ?? new AuthModule();
            var receiver = new GameObject("qqwx receiver");
            var plugin = QQWX.Inst() ?? new QQWX();
            QQWX.onLogin.Add(auth.LoginQQWX);
            QQWX.onGetInfo.Add(auth.SetUserInfo);
            // Sends a message to the receiver by its object name, as a Java plugin callback
            // arrives.
            Action<string, string> java = (method, message) => Player.UnitySendMessage(receiver.name, method, message);
            try
            {
                plugin.Initialize(new AndroidJavaClass("com.unity3d.player.UnityPlayer"), null, receiver, true);
                plugin.QQLogin();
                java("QQLoginResult", "qq-1");
                Assert.Equal(((int)AccountType.QQ, "qq-1"), (auth.account.type, auth.account.openId));
                // The login is also stored in PlayerPrefs under "account", not only in memory.
                Assert.Contains("qq-1", PlayerPrefs.GetString("account"));
                // The gender string maps to Gender.MALE and the year string is parsed to the int
                // 2012.
                java("GetQQInfoResult", "{\"nickname\":\"小明\",\"gender\":\"男\",\"year\":\"2012\",\"figureurl_qq\":\"q.png\"}");
                var info = auth.account.userInfo;
                Assert.Equal(("小明", Gender.MALE, 2012, "q.png"), (info.name, info.sex, info.year, info.icon));

                plugin.WXLogin();
                java("WXLoginResult", "wx-2");
                Assert.Equal(((int)AccountType.WEIXIN, "wx-2"), (auth.account.type, auth.account.openId));
                // WeChat's nickname comes as UTF-8 bytes read as Latin-1; the receiver reads it back.
                string nickname = System.Text.Encoding.Latin1.GetString(System.Text.Encoding.UTF8.GetBytes("小红"));
                // A sex of "2" maps to Gender.FEMALE, and headimgurl becomes the icon.
                java("GetWXInfoResult", "{\"nickname\":\"" + nickname + "\",\"sex\":\"2\",\"headimgurl\":\"w.png\"}");
                info = auth.account.userInfo;
                Assert.Equal((AccountType.WEIXIN, "小红", Gender.FEMALE, "w.png"), (info.type, info.name, info.sex, info.icon));
            }
            finally
            {
                QQWX.onLogin.Rmv(auth.LoginQQWX);
                QQWX.onGetInfo.Rmv(auth.SetUserInfo);
                // DestroyImmediate removes the receiver at once instead of at the end of a frame.
                UnityEngine.Object.DestroyImmediate(receiver);
                Directory.Delete(Player.persistentDataPath, true);
                (Player.platform, Player.persistentDataPath) = (platform, persistent);
            }
        }
    }
}
