// Stand-in for the Unity engine: Application, Debug, PlayerPrefs, Screen, QualitySettings, Input, Resources and the iOS device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        static string persistent = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
        /// <summary>The game's target; the host may set another before the game starts.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        /// <summary>Set by the host before the game starts.</summary>
        public static string persistentDataPath { get { return persistent; } set { persistent = value; PlayerPrefs.Reload(); } }
        public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
        public static int targetFrameRate { get; set; } = -1;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Log(string message, string stack, LogType type) { logMessageReceived?.Invoke(message, stack, type); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message, string stack = "")
        {
            var text = message?.ToString() ?? "Null";
            Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.Log(text, stack, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, e.StackTrace); }
    }

    /// <summary>Saved as a JSON file in persistentDataPath, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        internal static void Reload() { values = null; }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }
        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1080 by 1920 and read-only, while Unity reports the real screen size.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static string[] names { get; } = { "Low", "Medium", "High" };
        public static int GetQualityLevel() { return level; }
        /// <summary>
        /// applyExpensiveChanges is ignored and the level is only stored, while Unity applies the
        /// chosen quality settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static int pixelLightCount { get; set; } = 1;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { Mouse0 = 323, Mouse1 = 324 }

    public static class Input
    {
        static readonly Queue<Touch[]> queued = new Queue<Touch[]>();
        static Touch[] touches = new Touch[0];
        /// <summary>
        /// The host's fingers, from the next frame on: each path is one finger's screen points,
        /// one a frame; it begins at the first, moves through the others and ends at the last, so
        /// a shorter path lifts its finger earlier.
        /// </summary>
        public static void Touches(params Vector2[][] paths)
        {
            for (int i = 0; i < paths.Max(p => p.Length); i++)
                queued.Enqueue(paths.Select((p, id) => (p, id)).Where(f => i < f.p.Length).Select(f => new Touch
                {
                    fingerId = f.id,
                    position = f.p[i],
                    phase = i == 0 ? TouchPhase.Began : i == f.p.Length - 1 ? TouchPhase.Ended : f.p[i] != f.p[i - 1] ? TouchPhase.Moved : TouchPhase.Stationary
                }).ToArray());
        }
        internal static void BeginFrame() { touches = queued.Count > 0 ? queued.Dequeue() : new Touch[0]; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Vector3 mousePosition { get { return touches.Length > 0 ? (Vector3)touches[0].position : Vector3.zero; } }
        /// <summary>
        /// Mouse queries are answered only from the queued touches, and only button 0, or Mouse0 in
        /// GetKey, can ever read as pressed.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && touches.Any(t => t.phase == TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && touches.Any(t => t.phase == TouchPhase.Ended); }
        public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 && touches.Length > 0; }
        /// <summary>
        /// Always returns 0, even for an unknown name, while Unity reads the input axes and throws
        /// an ArgumentException for an axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return 0; }
    }

    public static class Resources
    {
        // The game ships no Resources folder: every load answers null, as Unity does for a missing asset.
        public static Object Load(string path) { return null; }
        public static T Load<T>(string path) where T : Object { return null; }
    }
}

namespace UnityEngine.iOS
{
    /// <summary>The device is not here: a store-review request is recorded in the log.</summary>
    public static class Device
    {
        public static bool RequestStoreReview()
        {
            Debug.Log("Device.RequestStoreReview");
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }
    }
}
