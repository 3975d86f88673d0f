// Stand-in for the Unity player (the engine's run loop) and its static services: Time, Application,
// Debug, PlayerPrefs, Screen, SystemInfo. Player.Frame plays one frame; Player.Run plays frames until
// Application.Quit or a frame limit.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        static readonly List<MonoBehaviour> m_behaviours = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> m_awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> m_started = new HashSet<MonoBehaviour>();
        static readonly List<Object> m_doomed = new List<Object>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> m_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>
        /// Settings the engine would take from the build: where the data lies, the screen size and
        /// the platform. The environment variables GARDEREL_STREAMING_ASSETS and
        /// GARDEREL_PERSISTENT_DATA override the two data folders.
        /// </summary>
        public static string dataPath = AppContext.BaseDirectory;
        public static string streamingAssetsPath = Environment.GetEnvironmentVariable("GARDEREL_STREAMING_ASSETS") ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath = Environment.GetEnvironmentVariable("GARDEREL_PERSISTENT_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garderel");
        public static int screenWidth = 1280, screenHeight = 720;
        public static RuntimePlatform platform = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// What the microphone hears, mono samples in [-1, 1]; null: this machine has no microphone.
        /// </summary>
        public static float[] microphone;

        public static bool quitting { get; internal set; }
        public static int frameCount { get; private set; }

        /// <summary>
        /// Plays frames of frameMs each until Application.Quit, or maxFrames when that is above 0;
        /// then every behaviour gets OnApplicationQuit.
        /// </summary>
        public static void Run(int maxFrames, int frameMs)
        {
            var clock = Stopwatch.StartNew();
            while (!quitting && (maxFrames <= 0 || frameCount < maxFrames))
            {
                long start = clock.ElapsedMilliseconds;
                Frame();
                int rest = frameMs - (int)(clock.ElapsedMilliseconds - start);
                if (rest > 0) System.Threading.Thread.Sleep(rest);
            }
            // Only OnApplicationQuit is sent; Unity goes on to send OnDisable and OnDestroy to the
            // remaining behaviours as it shuts down, which this stub does not.
            foreach (var mb in m_behaviours.ToArray()) Send(mb, "OnApplicationQuit");
        }

        /// <summary>
        /// One frame: Start for behaviours not yet started, then Update and LateUpdate, then the
        /// camera messages of behaviours beside an enabled camera (drawing nothing), then the
        /// destructions asked for during the frame.
        /// </summary>
        public static void Frame()
        {
            Time.Tick();
            ++frameCount;
            foreach (var mb in m_behaviours.ToArray())
            {
                if (mb.isActiveAndEnabled && m_started.Add(mb)) Send(mb, "Start");
            }
            foreach (var mb in m_behaviours.ToArray())
            {
                if (mb.isActiveAndEnabled && m_started.Contains(mb)) Send(mb, "Update");
            }
            foreach (var mb in m_behaviours.ToArray())
            {
                if (mb.isActiveAndEnabled && m_started.Contains(mb)) Send(mb, "LateUpdate");
            }
            foreach (var mb in m_behaviours.ToArray())
            {
                var cam = mb.GetComponent<Camera>();
                if (!mb.isActiveAndEnabled || !m_started.Contains(mb) || cam == null || !cam.isActiveAndEnabled) continue;
                Send(mb, "OnPreRender");
                Send(mb, "OnRenderImage", RenderTexture.GetTemporary(Screen.width, Screen.height, 24), RenderTexture.GetTemporary(Screen.width, Screen.height, 24));
                Send(mb, "OnPostRender");
            }
            var doomed = m_doomed.ToArray();
            m_doomed.Clear();
            foreach (var o in doomed) Destroy(o, true);
        }

        /// <summary>
        /// What a Java plugin's UnityPlayer.UnitySendMessage does: the first active object of that
        /// name gets the message on each of its behaviours, with the text as its argument.
        /// </summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            var target = m_behaviours.Find(mb => mb.gameObject.name == objectName && mb.gameObject.activeInHierarchy);
            if (target == null) return;
            foreach (var mb in target.GetComponents<MonoBehaviour>()) Send(mb, methodName, message);
        }

        internal static void Created(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return;
            m_behaviours.Add(mb);
            Toggle(mb, false);
        }

        /// <summary>
        /// Sends Awake on first activity, then OnEnable or OnDisable as the behaviour turns on or
        /// off.
        /// </summary>
        internal static void Toggle(Behaviour b, bool was)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || mb.m_destroyed) return;
            if (mb.gameObject.activeInHierarchy && m_awoken.Add(mb)) Send(mb, "Awake");
            bool now = mb.isActiveAndEnabled;
            if (now && !was) Send(mb, "OnEnable");
            else if (!now && was) Send(mb, "OnDisable");
        }

        internal static List<Behaviour> Behaviours(GameObject go)
        {
            var list = new List<Behaviour>();
            go.transform.GetComponentsInChildren(true, list);
            return list;
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            if (!immediate)
            {
                if (!m_doomed.Contains(obj)) m_doomed.Add(obj);
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.children.ToArray()) Destroy(child.gameObject, true);
                for (int i = go.components.Count - 1; i >= 0; --i) Destroy(go.components[i], true);
                go.m_destroyed = true;
                return;
            }
            var c = (Component)obj;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.isActiveAndEnabled) Send(mb, "OnDisable");
                if (m_awoken.Contains(mb)) Send(mb, "OnDestroy");
                m_behaviours.Remove(mb);
                m_awoken.Remove(mb);
                m_started.Remove(mb);
            }
            c.m_destroyed = true;
            if (c is Transform)
            {
                if (c.transform.parent != null) c.transform.parent.children.Remove((Transform)c);
            }
            else
            {
                c.gameObject.components.Remove(c);
            }
        }

        static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            Dictionary<string, MethodInfo> methods;
            var type = mb.GetType();
            if (!m_messages.TryGetValue(type, out methods)) m_messages.Add(type, methods = new Dictionary<string, MethodInfo>());
            MethodInfo m;
            if (!methods.TryGetValue(message, out m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Array.ConvertAll(args, it => it.GetType()), null);
                methods.Add(message, m);
            }
            if (m == null) return;
            try
            {
                m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch m_clock = Stopwatch.StartNew();
        static double m_last;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static float realtimeSinceStartup { get { return (float)m_clock.Elapsed.TotalSeconds; } }

        internal static void Tick()
        {
            double now = m_clock.Elapsed.TotalSeconds;
            unscaledDeltaTime = (float)(now - m_last);
            m_last = now;
            // deltaTime is not capped here, so a long pause between frames yields one large step;
            // Unity limits it by Time.maximumDeltaTime.
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get { return Player.platform; } }
        public static string dataPath { get { return Player.dataPath; } }
        public static string streamingAssetsPath { get { return Player.streamingAssetsPath; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(Player.persistentDataPath); return Player.persistentDataPath; } }

        /// <summary>
        /// Ends Player.Run after the current frame.
        /// </summary>
        public static void Quit() { Player.quitting = true; }

        internal static void Log(string text, string stackTrace, LogType type)
        {
            Console.Error.WriteLine("[" + type + "] " + text);
            var handler = logMessageReceived;
            if (handler != null) handler(text, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log("" + message, StackTraceUtility.ExtractStackTrace(), LogType.Log); }
        public static void LogWarning(object message) { Application.Log("" + message, StackTraceUtility.ExtractStackTrace(), LogType.Warning); }
        public static void LogError(object message) { Application.Log("" + message, StackTraceUtility.ExtractStackTrace(), LogType.Error); }
        public static void LogException(Exception e) { Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }

    /// <summary>
    /// Kept in persistentDataPath/PlayerPrefs.json and written on every change.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> m_values;

        static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> values
        {
            get
            {
                if (m_values == null)
                    m_values = File.Exists(file) ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                return m_values;
            }
        }

        static void Set(string key, string value)
        {
            values[key] = value;
            // Every change is written to disk at once, whereas Unity writes PlayerPrefs on
            // PlayerPrefs.Save or when the application quits.
            File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (values.Remove(key)) File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(values)); }
        /// <summary>
        /// A stored value that is not an integer makes int.Parse throw here; Unity's GetInt gives
        /// the default for a key that holds another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { string v; return values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") { string v; return values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    public static class Screen
    {
        public static int width { get { return Player.screenWidth; } }
        public static int height { get { return Player.screenHeight; } }
    }

    /// <summary>
    /// The device id is this machine's id (/etc/machine-id), or its name where it has none.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName; } }
    }

    /// <summary>
    /// There is no physics scene: nothing is ever hit.
    /// </summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }
}
