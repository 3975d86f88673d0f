using System;
using System.Collections.Generic;
using System.IO;
using garderel;
using garderel.vellabex;
using Net;
using Util;

// The library keeps process-wide state (Logger.Instance, NetHelper.factory, Coroutine.manager, pools), so
// tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Garderel.Tests
{
    /// <summary>
    /// What the game's boot does before the library is used: a logger and the trig tables from
    /// StreamingAssets/fix.bin.
    /// </summary>
    static class Boot
    {
        static readonly object m_lock = new object();

        public static void Init()
        {
            lock (m_lock)
            {
                if (Logger.Instance == null) new Logger(null, LogLevel.Warn | LogLevel.Error | LogLevel.Fatal);
                if (FEFixed.sin != null) return;
                string path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "fix.bin");
                using (var fs = File.OpenRead(path))
                {
                    FEFixed.__Init(new RawStream(fs));
                }
            }
        }

        public static string Data(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "StreamingAssets", name);
        }

        /// <summary>
        /// The config tables from StreamingAssets/tables, as the boot loads them.
        /// </summary>
        public static garderel.tab.CSVTableManager Tables()
        {
            Init();
            lock (m_lock)
            {
                if (garderel.tab.CSVTableManager.Inst() == null)
                {
                    new garderel.tab.CSVTableManager().LoadTextFiles(name =>
                    {
                        string path = Data("tables/" + name + ".txt");
                        return File.Exists(path) ? File.ReadAllBytes(path) : null;
                    });
                }
                return garderel.tab.CSVTableManager.Inst();
            }
        }

        /// <summary>
        /// Maps from binMap.zip and behaviour trees from binAi.zip, loaded once as the boot loads them.
        /// </summary>
        public static void MapsAndAi()
        {
            Tables();
            lock (m_lock)
            {
                if (garderel.MapManager.Inst() == null || garderel.MapManager.Inst().GetMap("pvp1") == null)
                    (garderel.MapManager.Inst() ?? new garderel.MapManager()).LoadBinaryZipFile(File.ReadAllBytes(Data(garderel.Global.binMap)), new CfgSerializer());
                if (garderel.AIManager.Inst() == null)
                    new garderel.AIManager().LoadBinaryZipFile(File.ReadAllBytes(Data(garderel.Global.binAI)), new CfgSerializer());
            }
        }

        /// <summary>
        /// What the boot loads and makes before the client plays: each singleton once per process.
        /// FightSceneManager makes the session watcher (MMOWatcher) as it is made.
        /// </summary>
        public static void Client()
        {
            Boot.MapsAndAi();
            Global.LoadBinaryZipFile(File.ReadAllBytes(Boot.Data(Global.globalParam)));
            var protos = NetHelper.factory as Protos;
            if (protos == null || protos.GetIDUseType(typeof(GMapRaxPlaceReport)) != 101) ProtoReg.Setup();
            AIScriptManager.factory = new AIScriptManager.NativeImpl();
            if (Util.TimerManager.Inst() == null) new Util.TimerManager();
            if (BundleManager.Inst() == null) new BundleManager();
            if (GameObjPool.Inst() == null) new GameObjPool();
            if (MusicManager.Inst() == null) new MusicManager();
            if (CameraControl.Inst() == null) new CameraControl();
            if (SpritesManager.Inst() == null) new SpritesManager();
            if (FightSceneManager.Inst() == null) new FightSceneManager();
            if (AuthModule.Inst() == null) new AuthModule();
        }
    }

    /// <summary>
    /// A logger that keeps each line with its level's letter in front.
    /// </summary>
    class Recorder : ILogger
    {
        public readonly List<string> lines = new List<string>();
        public void Debug(string msg, Exception e) { lines.Add("D" + msg); }
        public void Info(string msg, Exception e) { lines.Add("I" + msg); }
        public void Warn(string msg, Exception e) { lines.Add("W" + msg); }
        public void Error(string msg, Exception e) { lines.Add("E" + msg); }
        public void Fatal(string msg, Exception e) { lines.Add("F" + msg); }
    }
}
