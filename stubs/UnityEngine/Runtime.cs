// Stand-in for the Unity engine (UnityEngine.dll): time, logging, the application's paths and
// events, PlayerPrefs kept in a file under persistentDataPath, the screen and the device.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Send(LogType.Log, message); }
        public static void Log(object message, Object context) { Send(LogType.Log, message); }
        public static void LogWarning(object message) { Send(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Send(LogType.Warning, message); }
        public static void LogError(object message) { Send(LogType.Error, message); }
        public static void LogError(object message, Object context) { Send(LogType.Error, message); }
        public static void LogException(Exception exception)
        {
            Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void Assert(bool condition) { if (!condition) Send(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Send(LogType.Assert, message); }

        static void Send(LogType type, object message)
        {
            Application.Raise(message == null ? "Null" : message.ToString(), type == LogType.Log ? "" : Environment.StackTrace, type);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string dataPathValue = Path.Combine(AppContext.BaseDirectory, "game.apk");
        static string persistentPathValue = Path.Combine(AppContext.BaseDirectory, "persistent");

        public static event LogCallback logMessageReceived;

        /// <summary>The packaged build (the Android package); settable in the stand-in.</summary>
        public static string dataPath { get { return dataPathValue; } set { dataPathValue = value; } }
        /// <summary>A writable folder; settable in the stand-in.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistentPathValue); return persistentPathValue; }
            set { persistentPathValue = value; PlayerPrefs.Reload(); }
        }
        public static string streamingAssetsPath { get { return "jar:file://" + dataPath + "!/assets"; } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
        /// <summary>
        /// The platform is always Android in this stub, whatever the host is; Unity reports the
        /// platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isFocused { get; internal set; } = true;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.game.client";
        public static string productName { get; set; } = "Game";
        /// <summary>The URLs the game asked to open, newest last (nothing is opened).</summary>
        public static readonly List<string> openedUrls = new List<string>();

        public static void OpenURL(string url) { openedUrls.Add(url); }
        /// <summary>
        /// The body is empty, so the program keeps running, whereas Unity shuts the player down.
        /// </summary>
        public static void Quit() { }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    /// <summary>Preferences kept as key=value lines in a file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static readonly object gate = new object();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Reload() { lock (gate) values = null; }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                        {
                            int eq = line.IndexOf('=');
                            if (eq > 0) values[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
                        }
                }
                return values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("=", "\\e"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 'n' ? '\n' : n == 'e' ? '=' : n);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each Set writes the whole file at once, while Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        static void Set(string key, string value) { lock (gate) { Values[key] = value; Save(); } }
        static string Get(string key) { lock (gate) { string v; return Values.TryGetValue(key, out v) ? v : null; } }

        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(Get(key), out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
        public static bool HasKey(string key) { return Get(key) != null; }
        public static void DeleteKey(string key) { lock (gate) { Values.Remove(key); Save(); } }
        public static void DeleteAll() { lock (gate) { Values.Clear(); Save(); } }
        public static void Save()
        {
            lock (gate)
            {
                var sb = new StringBuilder();
                foreach (KeyValuePair<string, string> p in Values) sb.Append(Escape(p.Key)).Append('=').Append(Escape(p.Value)).Append('\n');
                File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
            }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }


    public static class Screen
    {
        /// <summary>
        /// These are fixed defaults that scripts can overwrite; Unity's width and height report the
        /// real screen or window size and cannot be set.
        /// </summary>
        public static int width { get; set; } = 750;
        public static int height { get; set; } = 1334;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The id is built from the host's machine name, unlike Unity, which returns an identifier
        /// read from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName.ToLowerInvariant() + "-standin"; } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return "Android OS (stand-in on " + Environment.OSVersion + ")"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }
}
