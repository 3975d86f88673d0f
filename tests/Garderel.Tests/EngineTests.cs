/*
 * Runs engine-side code under the player loop in process, each test after Boot.Init. Logged
 * gathers every Unity log line as type:text while an action runs, and two tests check their output
 * that way. The tests cover component lifecycles (tween, lightning line, outline camera), GamePath
 * settings read from XML, and crash reports sent to a recording logger. They also check analytics
 * calls written as log lines, and the patch builder, which works in three temporary folders and
 * whose private methods are called by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Garderel.Tests
{
    public class EngineTests
    {
        public EngineTests()
        {
            Boot.Init();
        }

        static List<string> Logged(Action run)
        {
            var lines = new List<string>();
            // The type is put before the text so callers can filter on it, as the check for
            // Exception and Error does.
            Application.LogCallback log = (text, stack, type) => lines.Add(type + ":" + text);
            Application.logMessageReceived += log;
            try
            {
                run();
            }
            finally
            {
                // Detached in finally, so a failing action does not leave the callback attached
                // for later tests.
                Application.logMessageReceived -= log;
            }
            return lines;
        }

        // The project's components live through the player loop:
        // Awake and OnEnable on creation, Update and LateUpdate every frame, the camera messages on a
        // camera, OnDisable and OnDestroy on Destroy.
        [Fact]
        public void ComponentsRunThroughThePlayerLoop()
        {
            var errors = Logged(() =>
            {
                var tweened = new GameObject("tweened");
                var model = new GameObject("model");
                model.transform.parent = tweened.transform;
                var renderer = model.AddComponent<Renderer>();
                // The renderer sits on a child, so it is passed to Begin, which stores it on the
                // TweenColor added to the parent.
                var tween = TweenColor.Begin(tweened, 0.05f, Color.black, Color.white, renderer);
                Assert.Same(renderer, tweened.GetComponent<TweenColor>().render);
                // At most ten frames, 10 ms apart, for a 0.05 s tween.
                for (int i = 0; i < 10 && tween.tweenFactor < 1; ++i) { Player.Frame(); System.Threading.Thread.Sleep(10); }
                Assert.Equal(1f, tween.tweenFactor);
                Assert.Equal(Color.white.r, renderer.material.color.r);

                var bolt = new GameObject("bolt");
                var lightning = bolt.AddComponent<Lightning>();
                lightning.start = new GameObject("from").transform;
                lightning.end = new GameObject("to").transform;
                lightning.Draw(new Vector3(0, 0, 0), new Vector3(16, 0, 0));
                Player.Frame();
                var line = bolt.GetComponent<LineRenderer>();
                // Drawing from 0 to 16 gives 17 positions, the last one exactly at the end point.
                Assert.Equal(17, line.positionCount);
                Assert.Equal(new Vector3(16, 0, 0), line.GetPosition(16));

                var camera = new GameObject("camera");
                camera.AddComponent<Camera>();
                var outline = camera.AddComponent<OutlinePostEffect>();
                // Adding the effect creates an enabled child camera named PostEffectCam.
                var copy = camera.transform.Find("PostEffectCam");
                Assert.True(copy && copy.GetComponent<Camera>().enabled);
                Player.Frame();
                // After one frame, the child camera renders into the effect's private
                // renderTexture, read here by reflection.
                Assert.Same(copy.GetComponent<Camera>().targetTexture, typeof(OutlinePostEffect).GetField("renderTexture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(outline));
                outline.enabled = false;
                // Disabling the effect disables the child camera at once.
                Assert.False(copy.GetComponent<Camera>().enabled);
                UnityEngine.Object.Destroy(camera);
                // Destroy waits until the end of the frame, so the camera is still alive until the
                // next Player.Frame.
                Assert.True(camera);
                Player.Frame();
                Assert.False(camera);
                // The component and the child object are destroyed together with the camera.
                Assert.True(outline == null && copy == null);
            });
            // Fails on any log line of type Exception or Error raised during the action.
            Assert.DoesNotContain(errors, it => it.StartsWith("Exception") || it.StartsWith("Error"));
        }

        // GamePath.xml read into the game's settings, every address on this machine.
        [Fact]
        public void GamePathReadsItsSettings()
        {
            // Values checked before Parse, so they are set without it.
            Assert.Equal((1 << 24), GamePath.versionId);
            Assert.Equal(GamePath.UseResource, GamePath.typeRes);
            Assert.Equal("http://127.0.0.1:8080/notice/1.0.0.0.html", GamePath.noticeURL);
            // Parses the data file's application node into the static settings checked below.
            GamePath.Parse(new Util.XMLParser().Parse(File.ReadAllText(Boot.Data("GamePath.xml"))).SelectSingleNode("application"));
            Assert.StartsWith("http://127.0.0.1:", GamePath.debug.crashURL);
            Assert.True(GamePath.debug.debugMode);
            Assert.Equal(VM.CuaEntry.AssemblyType.Interpret, GamePath.debug.cua);
            Assert.Equal("lsag.info", GamePath.manifest.lsag.file);
            Assert.Equal(new[] { "common", "icon" }, GamePath.asset.ui.sprites);
            Assert.Equal("fx/battle", GamePath.asset.fx.battle);
            Assert.Equal("win", GamePath.music.combatWin);
            Assert.NotEmpty(GamePath.error.InvalidClient);
            // The first two bytes of the streaming asset are checked; a missing file gives null,
            // not an exception.
            Assert.Equal(new byte[] { 0x3c, 0x3f }, GamePath.StreamingAssetsReadSync("GamePath.xml").Take(2));
            Assert.Null(GamePath.StreamingAssetsReadSync("missing.xml"));
        }

        /// <summary>
        /// Keeps only Error messages, which is where the test expects crash reports to go.
        /// </summary>
        class Recorder : Util.ILogger
        {
            public readonly List<string> errors = new List<string>();
            public void Debug(string msg, Exception e) { }
            public void Info(string msg, Exception e) { }
            public void Warn(string msg, Exception e) { }
            public void Error(string msg, Exception e) { errors.Add(msg); }
            public void Fatal(string msg, Exception e) { }
        }

        // CrashCaught turns a logged error and an unhandled exception into a report with the
        // device's details; plain logs and warnings are not reported.
        [Fact]
        public void CrashesBecomeReports()
        {
            var rec = new Recorder();
            // Logging goes to the recorder until the finally block installs a logger without it.
            new Util.Logger(rec);
            try
            {
                CrashCaught.Register((GameManager)Activator.CreateInstance(typeof(GameManager)));
                // A plain log and a warning make no report; the error after them makes the first
                // report.
                UnityEngine.Debug.Log("fine");
                UnityEngine.Debug.LogWarning("careful");
                UnityEngine.Debug.LogError("bad state");
                Exception thrown;
                try { throw new InvalidOperationException("boom"); } catch (Exception e) { thrown = e; }
                // The private handler is called directly with an exception that was really thrown,
                // so its stack trace names this test method.
                typeof(CrashCaught).GetMethod("_OnUncaughtExceptionHandler", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(thrown, false) });
                // After Unregister, the "after" error makes no report, which leaves two.
                typeof(CrashCaught).GetMethod("Unregister", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                UnityEngine.Debug.LogError("after");
            }
            finally
            {
                // Installs a logger with no recorder that keeps only Warn, Error and Fatal levels.
                new Util.Logger(null, Util.LogLevel.Warn | Util.LogLevel.Error | Util.LogLevel.Fatal);
            }
            Assert.Equal(2, rec.errors.Count);
            Assert.Contains("processorCount :" + Environment.ProcessorCount, rec.errors[0]);
            Assert.Contains("--exception reason: bad state", rec.errors[0]);
            Assert.Contains("uncaught [True] exception : InvalidOperationException", rec.errors[1]);
            Assert.Contains("EngineTests.CrashesBecomeReports ()", rec.errors[1]);
        }

        // The analytics wrapper's calls reach the analytics stand-in.
        [Fact]
        public void AnalyticsCallsReachTheStandIn()
        {
            // The global fight parameters are loaded before the analytics calls.
            garderel.Global.LoadBinaryZipFile(File.ReadAllBytes(Boot.Data(garderel.Global.globalParam)));
            var lines = Logged(() =>
            {
                // Drops with ids 2 and 3 are logged as rewards of their count; id 9 is logged as
                // an item event.
                TDGAWrapper.OnDropReward("shop", new List<garderel.vellabex.ProtoDrop>() {
                    new garderel.vellabex.ProtoDrop() { id = 2, countOrRandSeed = 7 },
                    new garderel.vellabex.ProtoDrop() { id = 3, countOrRandSeed = 5 },
                    new garderel.vellabex.ProtoDrop() { id = 9, countOrRandSeed = 1 },
                });
                TDGAWrapper.OnChargeRequest("o1", "gems", 6, "CNY", 60, "server");
                TDGAWrapper.OnMissionBegin("m1");
            });
            Assert.Equal(new[] {
                "Log:[TalkingData] OnReward(7, dp module shop)",
                "Log:[TalkingData] OnReward(5, dp module shop)",
                "Log:[TalkingData] OnEvent(dp module shop : get item 9 count : 1 , {})",
                "Log:[TalkingData] OnChargeRequest(o1, gems, 6, CNY, 60, server)",
                "Log:[TalkingData] OnBegin(m1)",
            }, lines);
        }

        // The patch builder diffs each new build (B) against the last release (A), zips what
        // changed with its manifest into the patch folder (R), folds the patch of the version
        // before into one patch from the oldest version, and moves B into A's place.
        [Fact]
        public void AssetPatchBuilderZipsWhatChanged()
        {
            string dir = Path.Combine(Path.GetTempPath(), "garderel-patch-" + Guid.NewGuid().ToString("N"));
            string sep = Path.DirectorySeparatorChar.ToString();
            Assetbunder.PathA = Path.Combine(dir, "A") + sep;
            Assetbunder.PathB = Path.Combine(dir, "B") + sep;
            Assetbunder.PathR = Path.Combine(dir, "R") + sep;
            var builder = (Assetbunder)Activator.CreateInstance(typeof(Assetbunder));
            // Calls a private instance method of the builder by name.
            Func<string, object[], object> call = (name, args) => typeof(Assetbunder).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(builder, args);
            // Writes each "name=content" text into a file named by the part before "=", then
            // writes a res.assetInfo manifest with each file's MD5 and size.
            Action<string, string[]> build = (folder, files) =>
            {
                Directory.CreateDirectory(folder);
                var infos = new List<AssetMetaInfo>();
                foreach (var text in files)
                {
                    string name = text.Split('=')[0];
                    File.WriteAllText(folder + name, text);
                    var bytes = File.ReadAllBytes(folder + name);
                    infos.Add(new AssetMetaInfo() { name = name, md5 = Util.Crypt.GetMD5_32(bytes, 0, bytes.Length), size = bytes.Length });
                }
                using (var fs = File.Create(folder + "res.assetInfo")) new AssetMetaManifest("res", infos).Write(fs);
            };
            Action<int> release = version => call("main", new object[] { version });
            // Returns the manifest's names, then the zip's entry contents sorted, so the
            // comparison does not depend on zip order.
            Func<string, string> read = name =>
            {
                var m = new AssetMetaManifest(name);
                m.Read(new MemoryStream(File.ReadAllBytes(Assetbunder.PathR + name + ".assetInfo")));
                using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(Assetbunder.PathR + name + ".zip"))
                {
                    var entries = new List<string>();
                    foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry e in zip)
                        using (var reader = new StreamReader(zip.GetInputStream(e))) entries.Add(reader.ReadToEnd());
                    entries.Sort();
                    return string.Join(",", m.hashs.ConvertAll(h => h.name)) + " " + string.Join(",", entries);
                }
            };
            try
            {
                Directory.CreateDirectory(Assetbunder.PathR);
                build(Assetbunder.PathA, new[] { "a=1", "b=1" });
                build(Assetbunder.PathB, new[] { "a=2", "b=1", "c=1" });
                release(2);
                // Only a (changed) and c (new) go into v1_2, and b is left out; A then holds B's
                // files.
                Assert.Equal("a,c a=2,c=1", read("v1_2"));
                Assert.Equal("a=2", File.ReadAllText(Assetbunder.PathA + "a"));

                build(Assetbunder.PathB, new[] { "a=3", "b=1", "c=1", "d=1" });
                release(3);
                Assert.Equal("a,d a=3,d=1", read("v2_3"));
                // The older patch is folded with the new one into v1_3, with the newest content
                // for a; v1_2.zip is removed.
                Assert.Equal("a,c,d a=3,c=1,d=1", read("v1_3"));
                Assert.False(File.Exists(Assetbunder.PathR + "v1_2.zip"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
