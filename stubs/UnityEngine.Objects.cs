// Stand-in for the Unity engine (UnityEngine): the scene's objects, their components and transforms,
// and the messages the player sends them. Written from the calls of the launcher's scripts and
// Unity's documented behaviour; Player.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Models Unity's scene objects: a GameObject keeps its components in a list whose first entry
    /// is its transform, and the transform's parent setter keeps child lists and the player's root
    /// list in step. Instantiate clones a tree and points references at the copy's parts. A
    /// coroutine runs a stack of nested routines up to each wait.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string _name = string.Empty;

        public virtual string name { get { return _name; } set { _name = value; } }
        public HideFlags hideFlags { get; set; }

        // Destroyed at the end of the frame; a GameObject goes with its children.
        public static void Destroy(Object obj)
        {
            if (obj != null)
                Player.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Does nothing here, while Unity keeps the target alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copies.CloneTree(source, parent, map);
            Copies.CopyFields(map);
            copy.name = source.name + "(Clone)";
            if (Player.playing && copy.activeInHierarchy)
                Player.AwakeTree(copy);
            return (T)map[original];
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Player.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] private bool _activeSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every new GameObject starts with a RectTransform here, whereas Unity gives one made
            // by this constructor a plain Transform.
            Attach(new RectTransform());
            Player.roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was && !activeInHierarchy)
                Player.Deactivated(this);
            if (!was && activeInHierarchy && Player.playing)
                Player.AwakeTree(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T));
            Attach(c);
            Serialized.Fill(c, 0);
            if (Player.playing && activeInHierarchy)
                Player.Awake(c as MonoBehaviour);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        // The object's own components first, then its children's, depth first.
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(true).FirstOrDefault(); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !(t is null); t = t.parent)
                foreach (var c in t.gameObject.components.OfType<T>())
                    return c;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !g.activeInHierarchy)
                return;
            found.AddRange(g.components.OfType<T>());
            foreach (var child in g.transform.children.ToList())
                Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>
        /// options is ignored here, whereas Unity logs an error under RequireReceiver when no
        /// component has the method.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                Player.Call(b, methodName);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, options); }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (!(_parent is null))
                    _parent.children.Remove(this);
                else
                    Player.roots.Remove(gameObject);
                _parent = value;
                if (!(value is null))
                    value.children.Add(this);
                else
                    Player.roots.Add(gameObject);
            }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        // "A/B" finds the child A, then its child B, active or not.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (t is null)
                    return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it runs no OnEnable or OnDisable, as setting Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines)
                co.done = true;
            coroutines.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Waited on every frame until keepWaiting turns false.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal bool done;
        internal int lastStep;
        object waitingOn;
        double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
            Player.coroutines.Add(this);
        }

        internal bool Ready
        {
            get
            {
                if (waitingOn is WaitForSeconds)
                    return Player.time >= resumeAt;
                if (waitingOn is Coroutine c)
                    return c.done;
                return true;
            }
        }

        // Runs the routine to its next yield; a yielded routine runs inside it at once.
        internal void Step()
        {
            lastStep = Player.frameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        Finish();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = yielded;
                if (yielded is WaitForSeconds w)
                    resumeAt = Player.time + w.seconds;
                return;
            }
        }

        void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    // Copies made by Object.Instantiate: references into the copied tree point at the copy's parts.
    static class Copies
    {
        internal static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.transform.parent = parent;
            if (!source.activeSelf)
                copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children.ToList())
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                foreach (var f in Serialized.Fields(pair.Key.GetType()))
                    f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Events.UnityEventBase e)
                return e.CopyWith(d => d.Target is Object t && map.TryGetValue(t, out var to) ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d);
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }

    // The fields Unity serializes, and the filling that loading a scene gives them.
    static class Serialized
    {
        /// <summary>
        /// Takes every instance field not marked NonSerialized, private ones included, up to
        /// Object; Unity serializes private fields only with SerializeField, so Instantiate here
        /// copies more than Unity would.
        /// </summary>
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized)
                        yield return f;
        }

        /// <summary>
        /// Fills only public fields here, unlike Unity, which also fills private fields marked
        /// SerializeField.
        /// </summary>
        internal static void Fill(object target, int depth)
        {
            if (depth > 8)
                return;
            foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(target) != null || f.IsInitOnly)
                    continue;
                Type t = f.FieldType;
                if (t == typeof(string))
                    f.SetValue(target, string.Empty);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(target, Activator.CreateInstance(t));
                else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object value = Activator.CreateInstance(t);
                    Fill(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }
    }
}
