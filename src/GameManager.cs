/*
 * Boots the client and keeps it ticking. Awake reads GamePath.xml, loads the data from
 * StreamingAssets, registers protocol and script code, constructs the managers, initialises the
 * native plugins and changes to the Login state. Update then advances the timer manager, the
 * coroutines and each plugin every frame, and OnApplicationQuit shuts the plugins and several
 * managers down. Later steps depend on earlier ones: LoadData runs before the managers exist, and
 * the DB is built before StateManager, which is handed DB.Inst().
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using garderel;
using UnityEngine;
using Util;

/// <summary>
/// The object the game starts from. Awake boots every service from StreamingAssets and the
/// managers, then enters the Login state; Update ticks the client's clocks and coroutines; quitting
/// stops what runs in the background.
/// </summary>
public class GameManager : MonoBehaviour
{
    readonly List<IPluginLib> m_plugins = new List<IPluginLib>();

    void Awake()
    {
        // Keeps this object across scene loads, so Update and OnApplicationQuit keep running for
        // the whole session.
        DontDestroyOnLoad(gameObject);
        new Util.Logger(null, LogLevel.Info | LogLevel.Warn | LogLevel.Error | LogLevel.Fatal);
        CrashCaught.Register(this);
        // Runs before GamePath.Parse on the next line, so it logs the values GamePath holds before
        // GamePath.xml is read.
        Step("game path " + GamePath.name + " " + GamePath.version);
        // The file is read synchronously, decoded as UTF-8 and parsed as XML; only its
        // "application" node reaches GamePath.Parse, and later steps read GamePath.debug from it.
        GamePath.Parse(new XMLParser().Parse(Encoding.UTF8.GetString(GamePath.StreamingAssetsReadSync("GamePath.xml"))).SelectSingleNode("application"));

        // Data and the fixed-point tables are loaded before the protocol implementations, the
        // scripts and the managers that may use them.
        LoadData();
        garderel.vellabex.ProtoImplsReg.Register();
        CrossBridgeImpl.Reg();
        LoadScripts();

        // TimerManager comes first because Update calls TimerManager.Inst() every frame.
        new TimerManager();
        new GuiManager();
        new SceneManager();
        new AuthModule();
        new garderel.archive.DB();
        new FightSceneManager();
        new StateManager(new Login(), garderel.archive.DB.Inst());
        new CameraControl();
        new BundleManager();
        new GameObjPool();
        new MusicManager();
        new SpritesManager();
        new DownloadManager();
        new FontManager().StartGame();
        new ControllerManager();
        new SpeechManager().Initialize();
        new VideoManager();
        new PVEMapPathManager();
        new PlayerAvatarManager().StartGame();
        new LSAGManager();
        Step("managers");

        // One UnityPlayer Java class is passed to each plugin's Initialize, together with this
        // game object and the debug flag.
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        m_plugins.Add(new TalkingData());
        m_plugins.Add(new QQWX());
        m_plugins.Add(new TtsSpeak());
        foreach (var plugin in m_plugins) plugin.Initialize(unityPlayer, null, gameObject, GamePath.debug.debugMode);
        ControllerManager.Inst().StartGame();
        // Entering Login is the last step, after every manager and plugin above exists.
        StateManager.Inst().Change(StateType.Login, 0);
        Step("login");
    }

    /// <summary>
    /// What the game and its server stand-in read from StreamingAssets: trig tables, messages,
    /// config tables, maps, behaviour trees and global params.
    /// </summary>
    public static void LoadData()
    {
        // The stream is disposed once FEFixed.__Init has read the fixed-point tables, which
        // happens before any other data is loaded.
        using (var fix = new MemoryStream(GamePath.StreamingAssetsReadSync(Global.fix)))
        {
            FEFixed.__Init(new RawStream(fix));
        }
        Step("trig tables");
        garderel.vellabex.ProtoReg.Setup();
        Step("messages");

        var tables = new garderel.tab.CSVTableManager();
        // The callback returns the bytes of tables/name.txt, or null when that file is absent, so
        // a missing table does not stop the load.
        tables.LoadTextFiles(name =>
        {
            var path = Path.Combine(Application.streamingAssetsPath, "tables", name + ".txt");
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        });
        // Counts only the tables that received at least one row.
        Step("config tables: " + tables.tables.FindAll(it => it.count > 0).Count + " with rows");
        new MapManager().LoadBinaryZipFile(GamePath.StreamingAssetsReadSync(Global.binMap), new CfgSerializer());
        new AIManager().LoadBinaryZipFile(GamePath.StreamingAssetsReadSync(Global.binAI), new CfgSerializer());
        Global.LoadBinaryZipFile(GamePath.StreamingAssetsReadSync(Global.globalParam));
        Step("maps, behaviour trees, global params");
        // Set after the behaviour trees are loaded above.
        AIScriptManager.factory = new AIScriptManager.NativeImpl();
    }

    /// <summary>
    /// The hot-update scripts come as a dll in Global.binHotcode; without that file the game runs
    /// on its own code alone.
    /// </summary>
    void LoadScripts()
    {
        var path = Path.Combine(Application.streamingAssetsPath, Global.binHotcode);
        if (!File.Exists(path))
        {
            Step("no script package");
            return;
        }
        using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(path))
        {
            // Entries are handled in archive order; only names ending in .dll are copied into
            // memory and loaded, and every other entry is skipped.
            foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
            {
                if (!entry.Name.EndsWith(".dll")) continue;
                var dll = new MemoryStream();
                zip.GetInputStream(entry).CopyTo(dll);
                VM.CuaEntry.Load(GamePath.debug.cua, dll.ToArray());
                Step("scripts " + entry.Name);
            }
        }
    }

    /// <summary>
    /// Every boot message carries the "boot: " prefix at Info level, so the boot sequence can be
    /// followed in the log.
    /// </summary>
    static void Step(string what)
    {
        Util.Logger.Instance.Info("boot: " + what);
    }

    void Update()
    {
        TimerManager.Inst().Update();
        // Timers advance before coroutines each frame, then each plugin in the order it was added.
        Util.Coroutine.manager.Update();
        foreach (var plugin in m_plugins) plugin.Update();
    }

    void OnApplicationQuit()
    {
        // Plugins are uninitialised first, then the managers and both network connections, and the
        // DB last.
        foreach (var plugin in m_plugins) plugin.UnInitialize();
        ControllerManager.Inst().StopGame();
        PlayerAvatarManager.Inst().StopGame();
        FontManager.Inst().StopGame();
        SpeechManager.Inst().UnInitialize();
        HttpNetwork.http.StopGame();
        HttpNetwork.pvp.Stop();
        garderel.archive.DB.Inst().OnStopGame();
        Step("quit");
    }

    /// <summary>
    /// Posts a crash report to the crash address of GamePath.
    /// </summary>
    public void Report(string text)
    {
        // A WWW built with a body sends a POST; the request is neither kept nor awaited, so its
        // outcome is not checked.
        new WWW(GamePath.debug.crashURL, Encoding.UTF8.GetBytes(text));
    }
}
