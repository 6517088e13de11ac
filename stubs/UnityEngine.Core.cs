// Stand-in for the Unity engine (UnityEngine): the application, its log, preferences, input, screen,
// resources and the value types that the launcher's scripts use.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
        Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
        Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Func<bool> wantsToQuit;

        static readonly ConcurrentQueue<(string, string, LogType)> threadLogs = new ConcurrentQueue<(string, string, LogType)>();

        static Assembly program { get { return Player.program ?? Assembly.GetEntryAssembly(); } }

        // The build's version, from the start's project file.
        public static string version
        {
            get { return program.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? "0.0.0"; }
        }

        // The <program>_Data folder beside the program, as a Unity player has it.
        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, program.GetName().Name + "_Data").Replace('\\', '/'); }
        }

        // From the machine's locale (LANG), for example fr_FR.UTF-8 gives French.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                try
                {
                    string english = new CultureInfo(lang.Split('.', '_', '-')[0]).EnglishName;
                    if (Enum.TryParse(english, out SystemLanguage l))
                        return l;
                }
                catch (CultureNotFoundException) { }
                return SystemLanguage.Unknown;
            }
        }

        // No browser here: the address is printed.
        public static void OpenURL(string url)
        {
            Console.WriteLine("Opening URL: " + url);
        }

        // Every wantsToQuit handler is asked; any false keeps the program running.
        public static void Quit()
        {
            bool go = true;
            if (wantsToQuit != null)
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                    go &= handler();
            if (go)
                Player.quit = true;
        }

        internal static void ResetHandlers()
        {
            wantsToQuit = null;
        }

        internal static void Log(string message, string stackTrace, LogType type)
        {
            if (Player.playing)
                lock (threadLogs)
                    File.AppendAllText(Path.Combine(dataPath, "Player.log"), message + "\n" + stackTrace + "\n");
            if (Environment.CurrentManagedThreadId == Player.mainThread)
                logMessageReceived?.Invoke(message, stackTrace, type);
            else
                threadLogs.Enqueue((message, stackTrace, type));
        }

        // logMessageReceived is raised on the main thread only; other threads' lines wait for the next frame.
        internal static void DeliverThreadLogs()
        {
            while (threadLogs.TryDequeue(out var log))
                logMessageReceived?.Invoke(log.Item1, log.Item2, log.Item3);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        static void Write(object message, LogType type)
        {
            Application.Log(message == null ? "Null" : message.ToString(), new System.Diagnostics.StackTrace(2, false).ToString().TrimEnd(), type);
        }
    }

    // Kept in a file in the data folder, so they last from one run to the next.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string file { get { return Path.Combine(Application.dataPath, "PlayerPrefs.json"); } }

        static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                return store;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.dataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(Data));
        }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key); }

        /// <summary>
        /// Each Set and DeleteKey writes the whole file at once, whereas Unity keeps changes in
        /// memory until PlayerPrefs.Save or a normal quit writes them.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Data.strings.Remove(key);
            Data.ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Data.ints.Remove(key);
            Data.strings[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
            Save();
        }

        internal static void Reload()
        {
            store = null;
        }

        public static void DeleteAll()
        {
            store = new Store();
            if (File.Exists(file))
                File.Delete(file);
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, KeypadEnter,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>(), tapped = new HashSet<KeyCode>();

        /// <summary>
        /// These answer only for keys fed in through Tap and Hold and applied by BeginFrame, not
        /// for a keyboard; Unity's Input reads the real device.
        /// </summary>
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        // A tapped key is down for one frame and up the next.
        internal static bool Tap(string name)
        {
            if (!Enum.TryParse(name, true, out KeyCode key))
                return false;
            nextDown.Add(key);
            tapped.Add(key);
            return true;
        }

        internal static bool Hold(string name, bool hold)
        {
            if (!Enum.TryParse(name, true, out KeyCode key))
                return false;
            (hold ? nextDown : nextUp).Add(key);
            return true;
        }

        internal static void BeginFrame()
        {
            down = nextDown;
            up = nextUp;
            held.UnionWith(down);
            held.ExceptWith(up);
            nextDown = new HashSet<KeyCode>();
            nextUp = tapped;
            tapped = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            held.Clear();
            up.Clear();
            down = new HashSet<KeyCode>();
            nextDown.Clear();
            nextUp.Clear();
            tapped.Clear();
        }
    }

    public class Event
    {
        public static Event current;
        public bool isKey;
        public KeyCode keyCode;
    }

    public static class GUIUtility
    {
        /// <summary>
        /// A plain string kept in memory and starting empty here, whereas Unity's systemCopyBuffer
        /// reads and writes the operating system's clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 600;
        public static bool fullScreen { get; set; }

        /// <summary>
        /// Only records the numbers that width, height and fullScreen then report (1024 x 600
        /// windowed until called); no window is resized, whereas Unity changes the real window and
        /// its Screen values follow what the display actually gives.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
        public static int Clamp(int value, int min, int max) { return Math.Min(Math.Max(value, min), max); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>
        /// Components outside 0..1 are not clamped here before scaling to 0..255, unlike Unity,
        /// which clamps each one to 0..1 first.
        /// </summary>
        public static implicit operator Color32(Color c)
        {
            return new Color32((byte)Math.Round(c.r * 255), (byte)Math.Round(c.g * 255), (byte)Math.Round(c.b * 255), (byte)Math.Round(c.a * 255));
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// An empty body in this stub, so nothing is laid out; Unity's ForceUpdateCanvases rebuilds
        /// every canvas's layout at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static class JsonUtility
    {
        // Public fields, lists and nested objects, filled as AddComponent fills them.
        public static T FromJson<T>(string json)
        {
            T value = JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
            Serialized.Fill(value, 0);
            foreach (var f in typeof(T).GetFields())
                if (f.GetValue(value) is System.Collections.IList list)
                    foreach (var item in list)
                        Serialized.Fill(item, 1);
            return value;
        }
    }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    public class HideInInspector : Attribute { }

    public class Texture2D : Object
    {
        internal byte[] bytes;
        public int width { get; private set; }
        public int height { get; private set; }

        internal Texture2D(byte[] data)
        {
            bytes = data;
            // A PNG holds its size in its header; other images keep 0 x 0 here.
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any non-empty name gives a shader, the same object for the same name, unlike Unity,
        /// which returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (!shaders.TryGetValue(name, out var shader))
                shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader { get; private set; }
        public Material(Shader shader) { this.shader = shader; }
    }

    // Image files under the Resources folder copied beside the program; a sprite is named after its file.
    public static class Resources
    {
        static readonly Dictionary<string, Sprite> loaded = new Dictionary<string, Sprite>();
        static string root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>
        /// Only image files become assets here, always as a Sprite, so a request for any type a
        /// Sprite is not assignable to gives null; Unity's Resources.Load returns assets of any
        /// imported type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? string.Empty);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null || !systemTypeInstance.IsAssignableFrom(typeof(Sprite)))
                return null;
            return SpriteOf(file);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(root, path);
            if (!Directory.Exists(dir) || !typeof(T).IsAssignableFrom(typeof(Sprite)))
                return new T[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(f => (T)(Object)SpriteOf(f)).ToArray();
        }

        static Sprite SpriteOf(string file)
        {
            if (!loaded.TryGetValue(file, out var sprite))
            {
                var texture = new Texture2D(File.ReadAllBytes(file));
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = Path.GetFileNameWithoutExtension(file);
                loaded[file] = sprite;
            }
            return sprite;
        }
    }
}
