// Stand-in for Unity's Time, Input, Screen, Application, PlayerPrefs, Debug, Resources and attributes, driven by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public sealed class Time
    {
        static float scale = 1, dt;
        internal static bool inFixedStep;

        public static float time { get; internal set; }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : dt; } internal set { dt = value; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }

        internal static void Reset() { time = dt = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0; frameCount = 0; scale = 1; }
    }

    public sealed class Input
    {
        internal static readonly HashSet<string> pending = new HashSet<string>();
        static HashSet<string> held = new HashSet<string>(), previous = new HashSet<string>();
        internal static bool pendingMouse;
        static bool mouse, previousMouse;

        public static Vector3 mousePosition { get; internal set; }
        public static Vector3 acceleration { get; internal set; }

        public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return held.Contains(buttonName) && !previous.Contains(buttonName); }
        /// <summary>
        /// Only the left button (0) is tracked and any other index gives false here, while Unity
        /// reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouse && !previousMouse; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouse && previousMouse; }

        internal static void NewFrame() {
            previous = held;
            held = new HashSet<string>(pending);
            previousMouse = mouse;
            mouse = pendingMouse;
        }

        internal static void Clear() {
            pending.Clear(); held.Clear(); previous.Clear();
            pendingMouse = mouse = previousMouse = false;
            mousePosition = acceleration = Vector3.zero;
        }
    }

    public sealed class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 unless set internally, rather than the real window size Unity
        /// reports.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public class AsyncOperation : YieldInstruction
    {
        internal string level;
        internal bool additive, done;
        internal int frame;
        public bool isDone { get { return done; } }
    }

    public sealed class Application
    {
        public static string persistentDataPath { get; internal set; } = ".";
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        static AsyncOperation Request(string name, bool additive) {
            return new AsyncOperation { level = name, additive = additive, frame = Time.frameCount };
        }
        public static void LoadLevel(string name) { Engine.syncLoad = Request(name, false); }
        public static void LoadLevelAdditive(string name) { Engine.syncLoad = Request(name, true); }
        public static AsyncOperation LoadLevelAsync(string levelName) {
            AsyncOperation op = Request(levelName, false);
            Engine.asyncLoads.Add(op);
            return op;
        }
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) {
            AsyncOperation op = Request(levelName, true);
            Engine.asyncLoads.Add(op);
            return op;
        }

        /// <summary>
        /// Only writes a console line, unlike Unity, which opens the address in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[Application] OpenURL " + url); }

        // A blank 1x1 PNG stands in for the rendered frame.
        internal static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public static void CaptureScreenshot(string filename) {
            Directory.CreateDirectory(persistentDataPath);
            File.WriteAllBytes(Path.Combine(persistentDataPath, filename), BlankPng);
        }
    }

    // Kept in a plain text file, PlayerPrefs.txt, under persistentDataPath: one "type key value" line each.
    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Reload() { values = null; }

        static Dictionary<string, object> Values {
            get {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath)) {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                        values[key] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return values;
            }
        }

        /// <summary>
        /// Each set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) {
            Values[key] = value;
            Save();
        }

        static T Get<T>(string key, T defaultValue) {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }

        public static void Save() {
            var lines = new List<string>();
            foreach (var kv in Values) {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : kv.Value.ToString();
                lines.Add(type + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(v));
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public sealed class Debug
    {
        /// <summary>
        /// Log and LogError both write the bare message to standard error; Unity also records the
        /// log type and a stack trace.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception exception) {
            Host.Exceptions.Add(exception);
            Console.Error.WriteLine(exception);
        }
    }

    public sealed class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        public static Object Load(string path, Type systemTypeInstance) {
            Object obj;
            if (!registry.TryGetValue(path, out obj) || !systemTypeInstance.IsInstanceOfType(obj)) return null;
            if (obj is ScriptableObject && !((ScriptableObject)obj).awoken) {
                ((ScriptableObject)obj).awoken = true;
                Engine.Call(obj, "Awake");
            }
            return obj;
        }
    }

    public class ScriptableObject : Object
    {
        internal bool awoken;

        public static T CreateInstance<T>() where T : ScriptableObject {
            T obj = (T)Activator.CreateInstance(typeof(T), true);
            obj.awoken = true;
            Engine.Call(obj, "Awake");
            return obj;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ContextMenuItemAttribute : Attribute
    {
        public ContextMenuItemAttribute(string name, string function) { }
    }
}
