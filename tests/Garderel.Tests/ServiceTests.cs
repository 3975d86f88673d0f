/*
 * Drives the client services end to end in a temporary folder. Each test instance points
 * UnityEngine.Player.persistentDataPath at a fresh directory, and Dispose puts the old path back
 * and deletes the directory. Asynchronous work moves forward through Pump, which steps timers and
 * coroutines on the test thread until a condition holds or five seconds pass. The archive tests
 * share one static SQL table registered with the DB singleton, and push to a UxpServer on a free
 * loopback port. The word-book test serves its zip from a local folder through a file URI.
 * Singletons are created only when Inst() returns null, so an instance one test makes may be
 * reused by another.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using garderel;
using garderel.archive;
using garderel.vellabex;
using ICSharpCode.SharpZipLib.Zip;
using Net;
using Util;
using Xunit;

namespace Garderel.Tests
{
    /// <summary>
    /// The client services (archive DB, word books, video, PvE paths, sound params,
    /// settings, controllers), each file under a temporary persistentDataPath.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "garderel-svc-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the path before it
        /// is replaced, and Dispose can restore it.
        /// </summary>
        readonly string m_persistent = UnityEngine.Player.persistentDataPath;

        public ServiceTests()
        {
            Boot.Init();
            // Services that build paths from this property now write under m_dir, as the check for
            // 42.db below relies on.
            UnityEngine.Player.persistentDataPath = m_dir;
            // Pump and the server timestamps in the archive tests need a TimerManager; one is
            // created only if none exists.
            if (TimerManager.Inst() == null) new TimerManager();
        }

        public void Dispose()
        {
            UnityEngine.Player.persistentDataPath = m_persistent;
            // DirectoryNotFoundException derives from IOException, so a test that never created
            // the folder passes here too. Other exception types still fail the test.
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>
        /// Plays client frames (timers, coroutines, step) until done, at most 5 s.
        /// </summary>
        static void Pump(Func<bool> done, Action step = null)
        {
            var end = DateTime.UtcNow.AddSeconds(5);
            // The deadline uses the wall clock, so a slow step eats into the same five seconds.
            while (!done() && DateTime.UtcNow < end)
            {
                // step runs before the timers and coroutines in each round.
                step?.Invoke();
                TimerManager.Inst().Update();
                Util.Coroutine.manager.Update();
                // Sleeping 1 ms between rounds lets real time and socket I/O move forward.
                System.Threading.Thread.Sleep(1);
            }
            // done is checked once more after the loop, so a timeout fails the test instead of
            // returning quietly.
            Assert.True(done());
        }

        static byte[] ZipOf(params (string name, byte[] data)[] entries)
        {
            var ms = new MemoryStream();
            // Disposing ZipOutputStream writes the zip's central directory and by default closes
            // ms. MemoryStream.ToArray still works on a closed stream.
            using (var zip = new ZipOutputStream(ms))
            {
                foreach (var e in entries)
                {
                    zip.PutNextEntry(new ZipEntry(e.name));
                    zip.Write(e.data, 0, e.data.Length);
                }
            }
            return ms.ToArray();
        }

        // ---- Player archive DB ----

        static readonly DB.SQL<string, KnowledgeWrongs> s_wrongs = new DB.SQL<string, KnowledgeWrongs>();

        static DB Db()
        {
            if (DB.Inst() == null) new DB();
            // DB.dbts outlives a single test, so the table is added only if it is not already
            // there.
            if (!DB.dbts.Contains(s_wrongs)) DB.dbts.Add(s_wrongs);
            return DB.Inst();
        }

        static KnowledgeWrongs W(string english, string chinese)
        {
            return new KnowledgeWrongs() { english = english, chinese = chinese };
        }

        /// <summary>
        /// Records every proto the server hands over; both callbacks return null.
        /// </summary>
        class LogicServer : UxpServer.IRecv
        {
            public readonly List<object> got = new List<object>();
            public IDispatch Proto(INetUserToken token, object proto) { got.Add(proto); return null; }
            public IDispatch Linkbroken(long playerId, ReasonType reason) { return null; }
        }

        /// <summary>
        /// Push through HttpNetwork.http to a Uxp server on this machine; returns what it received.
        /// </summary>
        static ArchiveRequest PushToServer(DB db)
        {
            var protos = NetHelper.factory as Protos;
            // Protocols are registered again unless the current factory already maps
            // ArchiveRequest to 214.
            if (protos == null || protos.GetIDUseType(typeof(ArchiveRequest)) != 214) ProtoReg.Setup();
            int port;
            // Binding a UDP socket to port 0 makes the OS choose a free loopback port. The probe
            // is closed before UxpServer takes that number.
            using (var probe = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                port = ((IPEndPoint)probe.LocalEndPoint).Port;
            }
            var recv = new LogicServer();
            var server = new UxpServer(port, 5000, recv);
            // The stopwatch supplies the millisecond clock passed to each server Update.
            var clock = Stopwatch.StartNew();
            HttpNetwork.http.StartGame("127.0.0.1:" + port, code => { });
            try
            {
                db.Push();
                // Push only starts the send. Pump keeps updating the server with the elapsed time
                // until the receiver holds something.
                Pump(() => recv.got.Count > 0, () => server.Update(clock.ElapsedMilliseconds));
            }
            finally
            {
                // Stops the client game and closes the server even when Pump's assertion fails, so
                // later tests can start a game again.
                HttpNetwork.http.StopGame();
                server.Close();
            }
            // The server must receive exactly one HttpProto wrapping exactly one ArchiveRequest.
            var http = Assert.IsType<HttpProto>(Assert.Single(recv.got));
            return Assert.IsType<ArchiveRequest>(Assert.Single(http.protos));
        }

        // A player's DB is opened in its own file, written in a stamped transaction, pushed to the
        // server compressed, replaced by a newer server copy, and reopened with what it held.
        [Fact]
        public void ArchiveDbOpenedWrittenPushedSyncedReopened()
        {
            var db = Db();
            db.OnNewPlayer(42);
            db.OnMainEnter();
            string file = Path.Combine(m_dir, "42.db");
            // Entering main for player 42 creates that player's file, named by the id, in the
            // temporary folder.
            Assert.True(File.Exists(file));

            // Server time is read before the write so the pushed stamp can be bounded on both
            // sides.
            long before = TimerManager.Inst().serverTimeMs;
            db.Run(() => s_wrongs.Insert(W("apple", "苹果")));
            ArchiveRequest pushed = PushToServer(db);
            Assert.InRange(pushed.utcMs, before, TimerManager.Inst().serverTimeMs);
            // The pushed data is the DB file compressed; inflating it must give back the file byte
            // for byte.
            Assert.Equal(File.ReadAllBytes(file), Zip.XInflateNotSafe(pushed.data, 0, pushed.data.Length));

            db.Run(() => s_wrongs.Insert(W("pear", "梨")));
            Assert.Equal(2, s_wrongs.Count());
            // A version 60 s past the current server time is newer, so the pushed copy, which
            // holds only apple, replaces the local file and pear disappears.
            db.Sync(TimerManager.Inst().serverTimeMs + 60000, pushed.data);
            Assert.Equal(new[] { "apple" }, s_wrongs.GetAll(it => it.english));

            db.OnMainExit();
            db.OnStopGame();
            // Player 7 gets its own file, and the shared table sees none of player 42's rows.
            db.OnNewPlayer(7);
            db.OnMainEnter();
            Assert.True(File.Exists(Path.Combine(m_dir, "7.db")));
            Assert.Equal(0, s_wrongs.Count());
            db.OnStopGame();

            // Reopening player 42 reads the synced file back.
            db.OnNewPlayer(42);
            db.OnMainEnter();
            Assert.Equal("苹果", s_wrongs.Get("apple").chinese);
            db.OnStopGame();
        }

        // DB rules: a failed Run rolls back; keys overwrite and remove; Sync keeps the local file
        // for an empty payload or a version that is not newer (the payload goes to onForceUpdate).
        [Fact]
        public void ArchiveRollsBackKeysRowsAndKeepsNewerLocalData()
        {
            var db = Db();
            db.OnNewPlayer(43);
            db.OnMainEnter();
            try
            {
                // Run does not rethrow: the exception only undoes the insert, and the test carries
                // on.
                db.Run(() => { s_wrongs.Insert(W("lost", "丢")); throw new InvalidOperationException("boom"); });
                Assert.False(s_wrongs.IsExist("lost"));

                db.Run(() =>
                {
                    s_wrongs.Insert(W("cat", "猫"));
                    s_wrongs.Insert(W("dog", "狗"));
                    // Update replaces the row keyed cat, so the count stays at 2.
                    s_wrongs.Update(W("cat", "貓"));
                });
                Assert.Equal("貓", s_wrongs.Get("cat").chinese);
                Assert.Equal(2, s_wrongs.Count());
                // Remove returns true only when a row was deleted; a second call returns false.
                Assert.True(s_wrongs.Remove("dog"));
                Assert.False(s_wrongs.Remove("dog"));
                Assert.Null(s_wrongs.Get("dog"));

                var fired = new List<byte[]>();
                Action<byte[]> onForce = fired.Add;
                // db outlives this test, so the handler is removed again below before the
                // assertions.
                db.onForceUpdate.Add(onForce);
                byte[] other = Zip.XDeflateNotSafe(new byte[] { 1, 2, 3 }, 0, 3);
                // Null and empty payloads are dropped without calling onForceUpdate.
                db.Sync(1, null);
                db.Sync(1, new byte[0]);
                Assert.Empty(fired);
                db.Sync(1, other);
                db.onForceUpdate.Rmv(onForce);
                // The handler receives the very array passed to Sync, and the local row keeps its
                // updated value.
                Assert.Same(other, Assert.Single(fired));
                Assert.Equal("貓", s_wrongs.Get("cat").chinese);
            }
            finally
            {
                // In finally, so the player's DB is closed even when an assertion fails.
                db.OnStopGame();
            }
        }

        // ---- Word books ----

        static byte[] Book(string name, params string[] words)
        {
            var ms = new MemoryStream();
            // One WordClass with id 1. Each word's chinese text is the English word behind a fixed
            // prefix, so entries stay distinct.
            var cls = new WordClass() { id = 1, name = name, words = words.Select(w => new WordKnow() { english = w, chinese = "中" + w }).ToList() };
            WordClass.SaveClasses(new List<WordClass>() { cls }, ms);
            return ms.ToArray();
        }

        // The area zip a school's grades share is checked against the server's list, downloaded
        // through the download frame from the update address, parsed per grade, and after a restart
        // read back from the local copy without a download.
        [Fact]
        public void WordBooksCheckedDownloadedAndParsed()
        {
            // Loads real path settings from the data file Boot.Data locates, which supplies the
            // manifest paths and the debug update URL used below.
            GamePath.Parse(new XMLParser().Parse(File.ReadAllText(Boot.Data("GamePath.xml"))).SelectSingleNode("application"));
            string updateURL = GamePath.debug.updateURL;
            string site = Path.Combine(m_dir, "site");
            Directory.CreateDirectory(Path.Combine(site, GamePath.manifest.lsag.path));
            byte[] zip = ZipOf(("g5", Book("Unit 5", "apple", "pear")), ("g6", Book("Unit 6", "desk")));
            // The zip is placed under the manifest's lsag path with the name the area's file entry
            // points to.
            File.WriteAllBytes(Path.Combine(site, GamePath.manifest.lsag.path, "0_3_2.zip"), zip);
            var area = new Language.Area()
            {
                area = 2, name = "城区", file = "/0_3_2.zip", md5 = Crypt.GetMD5_32(zip, 0, zip.Length), size = zip.Length,
                grades = new[] { new Language.Grade() { grade = 5, file = "g5" }, new Language.Grade() { grade = 6, file = "g6" } },
            };
            var schools = new List<Language.School>() { new Language.School() { school = 3, name = "一中", areas = { area } } };
            // Writes the school list into the data folder as the remote info file the manager
            // reads.
            using (var fs = File.Create(Path.Combine(m_dir, GamePath.manifest.lsag.file))) Language.SaveRemote(schools, fs);
            if (GuiManager.Inst() == null) new GuiManager();
            if (DownloadManager.Inst() == null) new DownloadManager();
            // Downloads now read from the local site folder; the old URL is restored in finally.
            GamePath.debug.updateURL = new Uri(site).AbsoluteUri + "/";
            try
            {
                var books = new LSAGManager();
                Language.LSAG grade5 = Language.Make(0, 3, 2, 5), grade6 = Language.Make(0, 3, 2, 6);
                // Nothing exists locally yet, so grade 5 needs a download.
                Assert.Equal(LSAGManager.State.NeedDownload, books.GetState(grade5));
                var updated = new List<Language.LSAG>();
                books.onLSAGUpdate.Add(updated.Add);
                bool done = false;
                books.ReadBooks(grade5, () => done = true);
                // ReadBooks downloads through the download frame; Pump drives timers and
                // coroutines until the callback sets done.
                Pump(() => done);
                // One download covers the whole area zip: grade 6 is parsed too, though only grade
                // 5 was requested and only grade 5 is reported.
                Assert.Equal(new[] { grade5 }, updated);
                Assert.Equal(LSAGManager.State.Normal, books.GetState(grade5));
                Assert.Equal(new[] { "apple", "pear" }, books.FindClasses(grade5)[0].words.Select(w => w.english));
                Assert.Equal("Unit 6", books.FindClasses(grade6)[0].name);

                var restarted = new LSAGManager();
                Assert.Null(restarted.FindClasses(grade6));
                // No Pump follows, so a ReadBooks() without arguments that reads local copies
                // finishes before it returns.
                restarted.ReadBooks();
                Assert.Equal("desk", restarted.FindClasses(grade6)[0].words[0].english);
                Assert.Single(restarted.remoteInfos);

                // The server's md5 changes: an update is due; the local file goes: a download is due.
                restarted.FindArea(grade5).md5 = "changed";
                Assert.Equal(LSAGManager.State.NeedUpdate, restarted.GetState(grade5));
                File.Delete(Path.Combine(m_dir, grade5.FileName()));
                // With the file gone, the state falls back to NeedDownload, and localInfos.hashs
                // is left empty.
                Assert.Equal(LSAGManager.State.NeedDownload, restarted.GetState(grade5));
                Assert.Empty(restarted.localInfos.hashs);
                // School 0 is not in the remote list, so the callback must never run; if it did,
                // it would throw.
                restarted.ReadBooks(Language.Make(0, 0, 2, 5), () => throw new InvalidOperationException("no school: no call"));
            }
            finally
            {
                GamePath.debug.updateURL = updateURL;
            }
        }

        // ---- Cut-scene video ----

        class Clip : IVideo
        {
            public int plays;
            /// <summary>
            /// Play calls restore and then finish before returning, so effects show up right after
            /// each Play.
            /// </summary>
            public void Play(Action restore3dCallBack = null, Action whenFinish = null) { ++plays; restore3dCallBack?.Invoke(); whenFinish?.Invoke(); }
            public void Stop() { }
        }

        // The cut-scene zip lists its entries by name; playing one builds it once through the
        // creator from its XML and plays it to the end with the caller's restore; an unlisted name
        // reaches the creator with no data.
        [Fact]
        public void VideoEntryPlayedThroughItsCreator()
        {
            byte[] intro = Encoding.UTF8.GetBytes("<video><shot at=\"0\"/></video>");
            var videos = VideoManager.Inst() ?? new VideoManager();
            var made = new List<(string name, byte[] data)>();
            var clips = new Dictionary<string, Clip>();
            // The zip holds a directory entry, an XML file inside a folder, a file with no
            // extension, a top-level XML file and a .txt file. Only intro, outro and teaser are
            // listed, without folder or extension; the directory and the extensionless file are
            // left out.
            videos.SetVideoZip(ZipOf(("cut/", new byte[0]), ("cut/intro.xml", intro), ("notes", new byte[] { 2 }), ("outro.xml", new byte[] { 1 }), ("teaser.txt", new byte[] { 3 })), (name, data, offset, count) =>
            {
                // Copies exactly count bytes from offset, so the recorded data is the entry alone;
                // null stays null.
                made.Add((name, data == null ? null : data.Skip(offset).Take(count).ToArray()));
                return clips[name] = new Clip();
            });
            Assert.Equal(new[] { "intro", "outro", "teaser" }, videos.videos);

            int finished = 0, restored = 0;
            // The second Play reuses the clip built by the first. The creator runs once, the clip
            // plays twice, and restore runs only when it is given.
            videos.Play("intro", () => ++restored, () => ++finished);
            videos.Play("intro", null, () => ++finished);
            Assert.Equal(2, finished);
            Assert.Equal(1, restored);
            Assert.Equal(2, clips["intro"].plays);
            Assert.Equal("intro", Assert.Single(made).name);
            Assert.Equal(intro, made[0].data);

            // Neither teaser nor the empty name reaches the creator or the finish callback.
            // credits is unlisted, so it reaches the creator with null data.
            videos.Play("teaser", null, () => ++finished);
            videos.Play("credits", null);
            videos.Play("", null, () => ++finished);
            Assert.Equal("credits", made[1].name);
            Assert.Null(made[1].data);
            Assert.Equal(2, made.Count);
            Assert.Equal(2, finished);
        }

        // ---- PvE map paths, sound params, settings, controllers ----

        static UnityEngine.GameObject SplineOf(UnityEngine.Transform parent, BranchingSpline bs, string name, bool autoClose, params (string name, float x, float z, float value)[] nodes)
        {
            // Each tuple becomes a SplineNode at height 1 on the x/z plane carrying its custom
            // value. The spline is added to the BranchingSpline's list.
            var go = new UnityEngine.GameObject(name);
            go.transform.parent = parent;
            var spline = go.AddComponent<Spline>();
            spline.autoClose = autoClose;
            foreach (var n in nodes)
            {
                var node = new UnityEngine.GameObject(n.name).AddComponent<SplineNode>();
                node.transform.position = new UnityEngine.Vector3(n.x, 1, n.z);
                node.CustomValue = n.value;
                spline.splineNodesArray.Add(node);
            }
            bs.splines.Add(spline);
            return go;
        }

        static Grid G(int x, int z) { return new Grid(x, z); }

        // The designer's splines become a grid map, saved and read back, and the PvE paths are
        // stepped from it: grids every 2 units, named junctions, the directions that leave a grid.
        [Fact]
        public void PveMapPathsFoundOnAGridMap()
        {
            var root = new UnityEngine.GameObject("pve1");
            var holder = new UnityEngine.GameObject("splines");
            holder.transform.parent = root.transform;
            var bs = holder.AddComponent<BranchingSpline>();
            SplineOf(holder.transform, bs, "path1", false, ("a", 0, 0, 0), ("b", 5.6f, -0.4f, 2.6f), ("c", 6, 4, 0));
            SplineOf(holder.transform, bs, "path2", true, ("e", 6, 0, 0), ("f", 10, 0, 0), ("g", 10, -4, 0), ("h", 6, -4, 0));
            SplineOf(holder.transform, bs, "locked", false, ("x", 0, 0, 0), ("y", 3, 3, 0));

            // Convert, save and load in one chain, so only what survives the XML reaches the
            // manager.
            var map = GridRunMap.FromXml(GridRunMap.SaveToXml(GridRunMap.Convert(root)));
            Assert.Equal("pve1", map.name);
            var paths = PVEMapPathManager.Inst() ?? new PVEMapPathManager();
            paths.LoadMap(1, map);
            // locked shares its start with path1 but does not appear among the paths.
            Assert.Equal(new[] { "path1", "path2" }, paths.GetPaths().Select(p => p.name));

            var path1 = paths.FindPath("path1");
            // Nodes fall on grids every 2 units: b at (5.6, -0.4) snaps to (6, 0), and the path
            // then runs straight up to (6, 4).
            Assert.Equal(new[] { G(0, 0), G(2, 0), G(4, 0), G(6, 0), G(6, 2), G(6, 4) }, path1.nodes.Select(n => n.grid));
            // b's custom value of 2.6 is stored as 3.
            Assert.Equal(3, path1.nodes[3].customValue);
            Assert.Equal(G(6, 0), paths.FindGrid("b"));
            Assert.Equal(new Grid(), paths.FindGrid("nowhere"));
            // (6, 0) lies on both paths, so both branch there.
            Assert.Equal(new[] { "path1", "path2" }, paths.GetBranchPath(G(6, 0)).Select(p => p.name));

            var branch = paths.MakePathFromGrid("a", true);
            Grid next;
            Assert.True(branch.GetNextGrid(out next));
            Assert.Equal(G(2, 0), next);
            // At the end grid (6, 4) the only direction is backward; at the start (0, 0) it is
            // forward only; the inner grid (2, 0) has both.
            Assert.False(path1.MakeDir(G(6, 4)).Single().forward);
            Assert.False(path1.MakeDir(G(6, 4)).Single().GetNextGrid(G(0, 0), out next));
            Assert.True(path1.MakeDir(G(0, 0)).Single().forward);
            Assert.Equal(2, path1.MakeDir(G(2, 0)).Count);

            var loop = paths.FindPath("path2");
            // The closed 4 by 4 rectangle has a perimeter of 16, and 16 / 2 gives 8 grid nodes.
            Assert.Equal(8, loop.nodes.Count);
            var back = loop.MakeDir(G(6, 0)).Single(d => !d.forward);
            Assert.True(back.GetNextGrid(out next));
            // Going backward from the start of the loop wraps round to (6, -2), the last grid
            // before closing.
            Assert.Equal(G(6, -2), next);
            Assert.True(loop.MakeDir(G(6, 0)).Single(d => d.forward).GetNextGrid(G(6, -2), out next));
            Assert.Equal(G(6, 0), next);

            var ms = new MemoryStream();
            back.Write(new CodeStream(ms));
            ms.Position = 0;
            var read = new PVEMapBranch();
            read.Read(new CodeStream(ms));
            // Read gives back the same path object the manager holds, not a copy.
            Assert.Same(loop, read.path);
            Assert.Equal(G(6, 0), read.grid);
            Assert.False(read.forward);

            // A node at (2, 2) breaks the grid steps of the first path in map.paths, and LoadMap
            // throws Exception.
            map.paths[0].nodes[1] = new Node() { name = "diagonal", grid = G(2, 2) };
            Assert.Throws<Exception>(() => paths.LoadMap(2, map));
        }

        // Sound params come from JSON and go back to it; Find gives the first match; the
        // in-memory sound XML is kept once parsed, and a bad one is logged and keeps the last.
        [Fact]
        public void SoundParamsReadFoundAndSaved()
        {
            var sp = new SPManager();
            sp.FromJson("[{},{},{}]");
            // Three empty JSON objects make three params.
            Assert.Equal(3, sp.sparams.Count);
            // Find returns the first match, index 1, even though index 2 also matches.
            Assert.Same(sp.sparams[1], sp.Find(it => sp.sparams.IndexOf(it) > 0));
            Assert.Null(sp.Find(it => false));
            sp.FromJson("null");
            // "null" leaves the existing list untouched.
            Assert.Equal(3, sp.sparams.Count);
            var again = new SPManager();
            again.FromJson(sp.SaveToJson());
            Assert.Equal(3, again.sparams.Count);

            SPManager.LoadFromMemory(Encoding.UTF8.GetBytes("<sounds><sound name=\"hit\"/></sounds>"));
            Assert.Equal("hit", SPManager.soundXml.SelectSingleNode("sounds/sound").GetAttribute("name"));
            SPManager.LoadFromMemory(Encoding.UTF8.GetBytes("<sounds>"));
            // The malformed document is rejected, and soundXml still holds the earlier one.
            Assert.NotNull(SPManager.soundXml.SelectSingleNode("sounds/sound"));
        }

        // Volumes are saved to the player's preferences and loaded back, both capped at 100;
        // files in persistentDataPath are read whole, a missing one as the empty array.
        [Fact]
        public void SettingsSavedAndLoaded()
        {
            new Setting() { musicVolumn = 40, soundVolumn = 140 }.Save();
            var loaded = new Setting();
            loaded.Load();
            // 40 passes unchanged, while 140 comes back as 100.
            Assert.Equal((40, 100), (loaded.musicVolumn, loaded.soundVolumn));

            File.WriteAllBytes(Path.Combine(UnityEngine.Application.persistentDataPath, "note.bin"), new byte[] { 7, 8 });
            Assert.Equal(new byte[] { 7, 8 }, FileReader.Load("note.bin"));
            // A missing file yields the shared PoolByteArrayAlloc.Empty instance itself.
            Assert.Same(PoolByteArrayAlloc.Empty, FileReader.Load("missing.bin"));
        }

        class Controller : IGameEvent
        {
            public readonly List<string> log = new List<string>();
            public void OnStartGame() { log.Add("start"); }
            public void OnStopGame() { log.Add("stop"); }
        }

        // Registered controllers hear the game start and stop; a registration lasts one game.
        [Fact]
        public void ControllersHearStartAndStop()
        {
            var controllers = ControllerManager.Inst() ?? new ControllerManager();
            var c = new Controller();
            controllers.Regist(c);
            controllers.StartGame();
            controllers.StopGame();
            controllers.StartGame();
            controllers.StopGame();
            // The second StartGame/StopGame pair adds nothing, so StopGame drops the registration.
            Assert.Equal(new[] { "start", "stop" }, c.log);
        }

        // Delay calls its action once the clock passes the delay, and after one step when the
        // delay is zero or less.
        [Fact]
        public void WaitSecondsDelaysTheAction()
        {
            var order = new List<string>();
            var watch = Stopwatch.StartNew();
            // Only this delay names TimeType.RealTime, so its 0.05 s is measured on the real
            // clock.
            Util.Coroutine.manager.StartCoroutine(WaitSeconds.Delay(() => order.Add("later"), 0.05f, TimeType.RealTime), false, null);
            Util.Coroutine.manager.StartCoroutine(WaitSeconds.Delay(() => order.Add("now"), 0), false, null);
            Util.Coroutine.manager.StartCoroutine(WaitSeconds.Delay(() => order.Add("negative"), -1), false, null);
            Pump(() => order.Count == 3);
            // now and negative each run after one step, in start order, before later. The
            // stopwatch confirms that at least 50 ms passed.
            Assert.Equal(new[] { "now", "negative", "later" }, order);
            Assert.True(watch.ElapsedMilliseconds >= 50);
        }
    }
}
