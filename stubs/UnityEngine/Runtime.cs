// Stand-in for the engine's runtime services: a simulated clock, PlayerPrefs kept in memory (with a
// file for the host), the log, the application, the screen and the input that the host sets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            deltaTime = unscaled * timeScale;
            time += deltaTime;
            realtimeSinceStartup += unscaled;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1;
            frameCount = 0;
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        private static string _file;

        public static void Load(string file)
        {
            _file = file;
            Values.Clear();
            if (!File.Exists(file))
                return;
            foreach (var line in File.ReadAllLines(file))
            {
                var parts = line.Split('\t', 3);
                Values[parts[1]] = parts[0] == "int" ? int.Parse(parts[2], CultureInfo.InvariantCulture) :
                    parts[0] == "float" ? float.Parse(parts[2], CultureInfo.InvariantCulture) : (object)parts[2];
            }
        }

        private static void Save()
        {
            if (_file == null)
                return;
            File.WriteAllLines(_file, Values.Select(pair =>
                $"{(pair.Value is int ? "int" : pair.Value is float ? "float" : "string")}\t{pair.Key}\t{Convert.ToString(pair.Value, CultureInfo.InvariantCulture)}"));
        }

        internal static void Reset()
        {
            Values.Clear();
            _file = null;
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Each set rewrites the whole file at once in this stub, while Unity writes prefs to
            // disk on Save or when the application quits.
            Save();
        }

        private static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);

        public static void SetInt(string key, int value) => Set(key, value);

        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);

        public static void SetString(string key, string value) => Set(key, value);

    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public class Logger
    {
        public LogType filterLogType = LogType.Log;

        internal void Write(LogType type, object message)
        {
            if (type <= filterLogType || type == LogType.Exception)
                Console.WriteLine(type == LogType.Log ? $"{message}" : $"{type}: {message}");
        }
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static void Log(object message) => unityLogger.Write(LogType.Log, message);

        public static void LogWarning(object message) => unityLogger.Write(LogType.Warning, message);

        public static void LogError(object message) => unityLogger.Write(LogType.Error, message);

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction, Color color)
        {
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        /// <summary>
        /// Always false in this stub, where Unity gives true when running inside the Editor.
        /// </summary>
        public static bool isEditor => false;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; }

        /// <summary>
        /// Only prints the address to the console here, where Unity passes it to the operating
        /// system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);

        internal static void Reset()
        {
            platform = RuntimePlatform.Android;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size and dpi are fixed in this stub, where Unity reports the actual display's
        /// values.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 480;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode
    {
        None,
        B
    }

    public static class Input
    {
        private static bool _held, _current, _previous;
        private static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> PressedKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(bool held) => _held = held;

        public static void PressKey(KeyCode key) => Keys.Add(key);

        internal static void BeginFrame()
        {
            PressedKeys.Clear();
            PressedKeys.UnionWith(Keys);
            Keys.Clear();
            _previous = _current;
            _current = _held;
        }

        internal static void Reset()
        {
            _held = _current = _previous = false;
            Keys.Clear();
            PressedKeys.Clear();
            mousePosition = Vector3.zero;
        }

        public static bool GetKeyDown(KeyCode key) => PressedKeys.Contains(key);

        /// <summary>
        /// Only button 0 is tracked here and any other index gives false, where Unity also reports
        /// buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _current && !_previous;

        public static bool GetMouseButton(int button) => button == 0 && _current;

        public static bool GetMouseButtonUp(int button) => button == 0 && !_current && _previous;
    }
}
