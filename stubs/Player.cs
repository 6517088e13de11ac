// Stand-in for the Unity player (the host): it holds the one scene, runs its frames (Awake/Start,
// Update, coroutines, tweens, OnGUI, then destroys), and, with no screen, mouse or keyboard here,
// takes typed commands between frames and prints what the screen would show.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool playing;
        internal static int frameCount;
        internal static Assembly program;
        internal static int mainThread;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        internal static double time { get { return clock.Elapsed.TotalSeconds; } }

        /// <summary>True once Application.Quit has gone through.</summary>
        public static bool quit { get; internal set; }

        /// <summary>
        /// Loads a scene: the one before is destroyed, buildScene creates the objects (nothing runs
        /// meanwhile), then every Awake runs, as loading a scene does.
        /// </summary>
        public static void Load(Action buildScene)
        {
            Unload();
            program = buildScene.Method.DeclaringType.Assembly;
            mainThread = Environment.CurrentManagedThreadId;
            Directory.CreateDirectory(Application.dataPath);
            File.WriteAllText(Path.Combine(Application.dataPath, "Player.log"), string.Empty);
            PlayerPrefs.Reload();
            buildScene();
            playing = true;
            lastFrame = time;
            foreach (var root in roots.ToList())
                AwakeTree(root);
        }

        /// <summary>Destroys the scene and resets the host, as a new run of the program starts.</summary>
        public static void Unload()
        {
            playing = false;
            foreach (var root in roots.ToList())
                DestroyNow(root);
            roots.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Input.Reset();
            Application.ResetHandlers();
            DiscordRpc.shown = null;
            Screen.SetResolution(1024, 600, false);
            quit = false;
        }

        /// <summary>The start: loads the scene, then runs frames about 60 a second, taking typed lines between them.</summary>
        public static void Run(Action buildScene)
        {
            Load(buildScene);
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            Console.WriteLine("Rentavex Launcher running. Commands: click PATH, type PATH TEXT, key K.., hold K, release K, frames N, wait S, focus on|off, show, clipboard, quit");
            while (!quit)
            {
                Frame();
                while (!quit && lines.TryTake(out string line))
                {
                    string output = Command(line);
                    if (output.Length > 0)
                        Console.WriteLine(output.TrimEnd('\n'));
                }
                if (lines.IsCompleted && lines.Count == 0)
                    break;
                Thread.Sleep(16);
            }
        }

        /// <summary>One typed command; returns what it prints.</summary>
        public static string Command(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return string.Empty;
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
            switch (words[0])
            {
                case "click": return Click(rest);
                case "type": return Type(words.Length > 1 ? words[1] : string.Empty, words.Length > 2 ? rest.Substring(words[1].Length).TrimStart() : string.Empty);
                case "key":
                    foreach (string k in words.Skip(1))
                        if (!Input.Tap(k))
                            return "unknown key: " + k;
                    Frame();
                    return string.Empty;
                case "hold":
                case "release":
                    return words.Length > 1 && Input.Hold(words[1], words[0] == "hold") ? string.Empty : "unknown key: " + rest;
                case "frames":
                    Frames(int.Parse(rest, CultureInfo.InvariantCulture));
                    return string.Empty;
                case "wait":
                    Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    return string.Empty;
                case "focus":
                    foreach (var b in Behaviours())
                        Call(b, "OnApplicationFocus", rest == "on");
                    return string.Empty;
                case "show": return Show();
                case "clipboard": return GUIUtility.systemCopyBuffer;
                case "quit":
                    Application.Quit();
                    return quit ? "quit" : string.Empty;
                default: return "unknown command: " + words[0];
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !quit; i++)
                Frame();
        }

        public static void Wait(float seconds)
        {
            double end = time + seconds;
            while (time < end && !quit)
            {
                Frame();
                Thread.Sleep(16);
            }
        }

        static void Frame()
        {
            // Time.deltaTime here is the whole real time since the last frame, with no cap. Unity
            // clamps it to Time.maximumDeltaTime, a third of a second by default, so a long wait
            // gives one large step here.
            Time.deltaTime = (float)(time - lastFrame);
            lastFrame = time;
            Input.BeginFrame();
            Application.DeliverThreadLogs();
            var behaviours = Behaviours();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in behaviours.Where(b => b.started && Runs(b)))
                Call(b, "Update");
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !co.owner.gameObject.activeInHierarchy)
                    coroutines.Remove(co);
                else if (co.Ready && co.lastStep != frameCount)
                    co.Step();
            }
            DG.Tweening.DOTween.Step(Time.deltaTime);
            // OnGUI runs here only once per key pressed this frame, with a key event. Unity calls
            // it every frame for layout and repaint events as well as for input.
            foreach (var key in Input.down.ToList())
            {
                Event.current = new Event { isKey = true, keyCode = key };
                foreach (var b in Behaviours())
                    Call(b, "OnGUI");
                Event.current = null;
            }
            foreach (var o in destroyQueue.ToList())
                DestroyNow(o);
            destroyQueue.Clear();
            frameCount++;
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(Runs).ToList();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                yield return g;
                for (int i = g.transform.children.Count - 1; i >= 0; i--)
                    stack.Push(g.transform.children[i].gameObject);
            }
        }

        internal static void AwakeTree(GameObject g)
        {
            if (!g.activeInHierarchy)
                return;
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                Awake(b);
            foreach (var child in g.transform.children.ToList())
                AwakeTree(child.gameObject);
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b is null || b.awoken || !b.gameObject.activeInHierarchy)
                return;
            b.awoken = true;
            // Only Awake is sent here, while Unity sends OnEnable right after Awake for an enabled
            // script.
            Call(b, "Awake");
        }

        // Deactivating an object stops the coroutines of its hierarchy.
        internal static void Deactivated(GameObject g)
        {
            foreach (var b in g.GetComponentsInChildren<MonoBehaviour>(true).Where(b => b.awoken))
            {
                b.StopAllCoroutines();
                if (b.gameObject == g || b.gameObject.activeSelf)
                    Call(b, "OnDisable");
            }
        }

        static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed)
                return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToList())
                    DestroyNow(child.gameObject);
                foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList())
                {
                    b.StopAllCoroutines();
                    if (g.activeInHierarchy)
                        Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
                if (g.transform.parent is null)
                    roots.Remove(g);
                else
                    g.transform.parent.children.Remove(g.transform);
                foreach (var c in g.components)
                    c.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b && b.awoken)
                {
                    b.StopAllCoroutines();
                    Call(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();

        // Calls a message by name, private or public; an exception is logged and the frame goes on.
        internal static void Call(MonoBehaviour b, string message, params object[] args)
        {
            if (!methods.TryGetValue((b.GetType(), message), out var method))
            {
                for (var t = b.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                methods[(b.GetType(), message)] = method;
            }
            if (method == null || b.destroyed)
                return;
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static GameObject Find(string path)
        {
            return AllObjects().FirstOrDefault(g => PathOf(g) == path);
        }

        static string PathOf(GameObject g)
        {
            return g.transform.parent is null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;
        }

        static string Click(string path)
        {
            var g = Find(path);
            var button = g is null ? null : g.GetComponent<Button>();
            string why = WhyNot(g, button);
            if (why != null)
                return "can't click " + path + ": " + why;
            try
            {
                button.onClick.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return string.Empty;
        }

        static string WhyNot(GameObject g, Button button)
        {
            if (g is null)
                return "no such object";
            if (button is null)
                return "not a button";
            if (!g.activeInHierarchy)
                return "inactive";
            if (!button.interactable)
                return "not interactable";
            for (Transform t = g.transform; !(t is null); t = t.parent)
                foreach (var cg in t.gameObject.components.OfType<CanvasGroup>())
                    if (!cg.interactable || !cg.blocksRaycasts)
                        return "a CanvasGroup above it (" + t.name + ") stops it";
            return null;
        }

        static string Type(string path, string text)
        {
            var g = Find(path);
            var field = g is null ? null : g.GetComponent<InputField>();
            if (field is null || !g.activeInHierarchy)
                return "can't type into " + path + ": " + (g is null ? "no such object" : field is null ? "not an input field" : "inactive");
            field.text = text;
            return string.Empty;
        }

        static string Show()
        {
            var sb = new StringBuilder();
            foreach (var g in AllObjects().Where(g => g.activeInHierarchy))
            {
                string path = PathOf(g);
                foreach (var c in g.components)
                {
                    if (c is Text t)
                        sb.Append("text   ").Append(path).Append(": ").Append(t.text.Replace("\n", "\\n")).Append('\n');
                    else if (c is Button b)
                    {
                        var label = g.GetComponentInChildren<Text>();
                        string why = WhyNot(g, b);
                        sb.Append("button ").Append(path).Append(" [").Append(label is null ? string.Empty : label.text.Replace("\n", "\\n")).Append("] ")
                            .Append(why == null ? "clickable" : "not clickable: " + why).Append('\n');
                    }
                    else if (c is Image i && i.sprite)
                        sb.Append("image  ").Append(path).Append(": ").Append(i.sprite.name)
                            .Append(i.fillAmount < 1f ? " fill " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty).Append('\n');
                }
            }
            return sb.ToString();
        }
    }
}
