// Stand-in for the Unity engine (UnityEngine): a plain in-memory engine for running the game's code on .NET.
// One thread (the one calling Engine.Tick) runs everything the game sees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // Unity null semantics: a destroyed object compares equal to null and is false.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object
            => Engine.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => Engine.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => Engine.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Engine.Clone(original, null, true, position, rotation);

        public static void Destroy(Object obj, float t = 0) => Engine.ScheduleDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform tr;
        internal bool live, active = true, dying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        // scene == false makes an asset (a prefab node): not in the scene, no messages.
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            // Every GameObject here carries a RectTransform, even outside a Canvas, whereas in
            // Unity a new GameObject gets a plain Transform.
            tr = new RectTransform { go = this };
            components.Add(tr);
            if (scene)
            {
                live = true;
                Engine.roots.Add(this);
            }
        }

        public Transform transform => tr;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parentT is null || tr.parentT.go.activeInHierarchy);
        /// <summary>
        /// Any int is kept in this stub, whereas Unity accepts only layers 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept in this stub, whereas Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Only the flag changes here. No OnEnable, OnDisable or deferred Awake is sent, and the
        /// object's coroutines keep running. Unity sends those messages and stops the object's
        /// coroutines when it is deactivated.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return tr;
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                throw new ArgumentException("AddComponent: " + componentType + " is not a component type");
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.go = this;
            components.Add(c);
            // Awake runs here as soon as the object is in the scene, even when the GameObject is
            // inactive, whereas Unity defers Awake until the GameObject first becomes active in
            // the hierarchy.
            if (live && c is MonoBehaviour mb)
            {
                Engine.Awake(mb);
            }
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => Tree(includeInactive).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).OfType<T>().ToArray();

        private IEnumerable<Component> Tree(bool includeInactive)
        {
            return includeInactive || activeInHierarchy
                ? Engine.Nodes(tr, !includeInactive).SelectMany(t => t.go.components).Where(c => !c.destroyed)
                : Enumerable.Empty<Component>();
        }

        // Active objects only; a plain name is searched depth-first, a slash path starts at a root.
        public static GameObject Find(string name)
        {
            if (!name.Contains('/'))
            {
                return Engine.roots.SelectMany(r => Engine.Nodes(r.tr, true)).FirstOrDefault(t => t.go.name == name)?.go;
            }
            string[] parts = name.TrimStart('/').Split('/', 2);
            return Engine.roots.Where(r => r.active && r.name == parts[0])
                .Select(r => parts.Length == 1 ? r.tr : r.tr.Find(parts[1]))
                .FirstOrDefault(t => t is not null && t.go.activeInHierarchy)?.go;
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
            {
                received |= !mb.destroyed && Engine.Send(mb, methodName, value);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.tr;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        // Rotations are stored only; they do not turn positions.
        public Quaternion rotation
        {
            get => localRotation;
            set => localRotation = value;
        }

        public Vector3 lossyScale => parentT is null ? localScale : Mul(parentT.lossyScale, localScale);

        public Vector3 position
        {
            get => parentT is null ? localPosition : parentT.position + Mul(parentT.lossyScale, localPosition);
            set => localPosition = parentT is null ? value : Div(value - parentT.position, parentT.lossyScale);
        }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value);
        }

        public Transform root => parentT is null ? this : parentT.root;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public void SetParent(Transform p) => SetParent(p, true);

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t?.children.Find(c => c.go.name == part);
            }
            return t;
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && Engine.Nodes(this).Contains(p))
            {
                throw new InvalidOperationException("SetParent: " + name + " cannot be its own ancestor");
            }
            Vector3 pos = position, scale = lossyScale;
            Detach();
            parentT = p;
            p?.children.Add(this);
            if (p is null && go.live)
            {
                Engine.roots.Add(go);
            }
            if (worldPositionStays)
            {
                position = pos;
                localScale = p is null ? scale : Div(scale, p.lossyScale);
            }
            Engine.SetLive(go, p is null ? go.live : p.go.live);
        }

        internal void Detach()
        {
            _ = parentT is null ? Engine.roots.Remove(go) : parentT.children.Remove(this);
            parentT = null;
        }

        public void SetAsLastSibling()
        {
            if (parentT is not null)
            {
                parentT.children.Remove(this);
                parentT.children.Add(this);
            }
            else if (Engine.roots.Remove(go))
            {
                Engine.roots.Add(go);
            }
        }


        private static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        private static Vector3 Div(Vector3 a, Vector3 b)
            => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        // An axis-aligned rectangle of sizeDelta * lossyScale centred on position:
        // bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Vector3 p = position, s = lossyScale;
            float w = sizeDelta.x * s.x / 2, h = sizeDelta.y * s.y / 2;
            fourCornersArray[0] = new Vector3(p.x - w, p.y - h, p.z);
            fourCornersArray[1] = new Vector3(p.x - w, p.y + h, p.z);
            fourCornersArray[2] = new Vector3(p.x + w, p.y + h, p.z);
            fourCornersArray[3] = new Vector3(p.x + w, p.y - h, p.z);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain property in this stub, so toggling it sends no OnEnable or OnDisable, unlike
        /// Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// Starts even when the GameObject is inactive, whereas Unity refuses and logs an error in
        /// that case.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Run(routine, this);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null)
            {
                routine.r.done = true;
            }
        }
    }

    internal sealed class Routine
    {
        internal int id, frame;
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double wake;
        internal bool done;
    }

    // The frame step: time, Start/Update, coroutines, plug-ins (Ticked), then due destroys.
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<(Object obj, double due)> pending = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static double now;
        private static int frame, lastId;

        public static event Action<float> Ticked;

        public static IReadOnlyList<GameObject> Roots => roots;

        public static void Tick(float seconds)
        {
            frame++;
            now += seconds;
            Time.time = (float)now;
            Time.deltaTime = seconds;
            List<MonoBehaviour> all = roots.ToArray().SelectMany(r => Behaviours(r.tr)).ToList();
            foreach (MonoBehaviour mb in all.Where(b => Runs(b) && !b.started))
            {
                mb.started = true;
                Send(mb, "Start");
            }
            // Only Start and Update are sent by this frame step, whereas Unity also sends
            // OnEnable, LateUpdate and FixedUpdate.
            foreach (MonoBehaviour mb in all.Where(b => b.started && Runs(b)))
            {
                Send(mb, "Update");
            }
            StopWhere(r => r.owner is not null && r.owner.destroyed);
            foreach (Routine r in routines.ToArray().Where(r => !r.done && r.frame != frame && Ready(r)))
            {
                Step(r);
            }
            routines.RemoveAll(r => r.done);
            foreach (Action<float> handler in Ticked?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    handler(seconds);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            for (int i = pending.FindIndex(p => p.due <= now + 1e-6); i >= 0; i = pending.FindIndex(p => p.due <= now + 1e-6))
            {
                Object obj = pending[i].obj;
                pending.RemoveAt(i);
                DestroyNow(obj);
            }
        }

        public static int StartCoroutine(IEnumerator routine) => Run(routine, null).r.id;
        public static void StopCoroutine(int id) => StopWhere(r => r.id == id);
        internal static void StopWhere(Predicate<Routine> match) => routines.ForEach(r => r.done |= match(r));

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in roots.ToArray().SelectMany(r => Behaviours(r.tr)).Where(b => !b.destroyed))
            {
                Send(mb, "OnApplicationPause", paused);
            }
        }

        private static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.go.live && mb.go.activeInHierarchy;

        // A subtree in pre-order (skipping inactive branches when asked).
        internal static List<Transform> Nodes(Transform t, bool activeOnly = false, List<Transform> list = null)
        {
            list ??= new List<Transform>();
            if (!activeOnly || t.go.active)
            {
                list.Add(t);
                t.children.ForEach(c => Nodes(c, activeOnly, list));
            }
            return list;
        }

        private static List<MonoBehaviour> Behaviours(Transform t) => Nodes(t).SelectMany(n => n.go.components).OfType<MonoBehaviour>().ToList();

        // Calls a message method (any access level, 0 or 1 parameter) by reflection; false if there is none.
        internal static bool Send(MonoBehaviour mb, string name, object arg = null)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m is null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                }
                messages[(type, name)] = m;
            }
            if (m is null)
            {
                return false;
            }
            try
            {
                if (m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }) is IEnumerator e)
                {
                    Run(e, mb);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException t ? t.InnerException : e);
            }
            return true;
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (!mb.awoken && !mb.destroyed)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
        }

        // Marks a subtree as in the scene (or not); objects entering the scene get Awake.
        internal static void SetLive(GameObject go, bool live)
        {
            if (go.live != live)
            {
                Nodes(go.tr).ForEach(t => t.go.live = live);
                if (live)
                {
                    Behaviours(go.tr).ForEach(Awake);
                }
            }
        }

        internal static Coroutine Run(IEnumerator e, MonoBehaviour owner)
        {
            var r = new Routine { id = ++lastId, owner = owner };
            r.stack.Push(e ?? throw new ArgumentNullException(nameof(e)));
            routines.Add(r);
            Step(r);
            return new Coroutine(r);
        }

        private static bool Ready(Routine r) => r.wait switch
        {
            WaitForSeconds _ => now + 1e-6 >= r.wake,
            AsyncOperation op => op.isDone,
            Coroutine c => c.r.done,
            _ => true,
        };

        // Runs a coroutine until its next wait; a nested IEnumerator runs to its end first.
        private static void Step(Routine r)
        {
            r.frame = frame;
            while (!r.done)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    r.done = true;
                    return;
                }
                if (!more)
                {
                    r.stack.Pop();
                    r.done = r.stack.Count == 0;
                }
                else if (top.Current is IEnumerator inner)
                {
                    r.stack.Push(inner);
                }
                else
                {
                    r.wait = top.Current;
                    r.wake = top.Current is WaitForSeconds w ? now + w.seconds : now;
                    return;
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj)
            {
                pending.Add((obj, now + t));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                Kill(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject");
            }
            else
            {
                if (obj is MonoBehaviour mb && mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                (obj as Component)?.go.components.Remove((Component)obj);
                obj.destroyed = true;
            }
        }

        // OnDestroy on every awoken behaviour of the subtree, then the subtree is marked destroyed and leaves its parent.
        private static void Kill(GameObject go)
        {
            if (go.dying)
            {
                return;
            }
            List<Transform> nodes = Nodes(go.tr);
            nodes.ForEach(t => t.go.dying = true);
            foreach (MonoBehaviour mb in Behaviours(go.tr).Where(b => b.awoken && !b.destroyed))
            {
                Send(mb, "OnDestroy");
            }
            foreach (GameObject g in nodes.Select(t => t.go))
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            go.tr.Detach();
            StopWhere(r => r.owner is not null && r.owner.destroyed);
        }

        // Instantiate: a deep copy of the tree; references inside the tree are remapped to the copies.
        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null)
            {
                // Plain objects such as a Material are copied member-wise, so the copy shares the
                // original's reference-typed fields, for example a Material's property
                // dictionaries. Unity's Instantiate gives an independent copy.
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject dst = CloneNode(src, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray().Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            dst.name = src.name + "(Clone)";
            dst.tr.parentT = parent;
            parent?.children.Add(dst.tr);
            if (parent is null)
            {
                roots.Add(dst);
            }
            if (placed)
            {
                dst.tr.position = position;
                dst.tr.rotation = rotation;
            }
            SetLive(dst, parent is null || parent.go.live);
            return (T)(original is GameObject ? dst : map[original]);
        }

        private static GameObject CloneNode(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, false) { active = src.active, layer = src.layer, tag = src.tag };
            map[src] = dst;
            map[src.tr] = dst.tr;
            dst.tr.localPosition = src.tr.localPosition;
            dst.tr.localRotation = src.tr.localRotation;
            dst.tr.localScale = src.tr.localScale;
            dst.tr.sizeDelta = src.tr.sizeDelta;
            foreach (Component c in src.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                map[c] = copy;
                dst.components.Add(copy);
            }
            foreach (Transform child in src.tr.children)
            {
                GameObject copy = CloneNode(child.go, map);
                copy.tr.parentT = dst.tr;
                dst.tr.children.Add(copy.tr);
            }
            return dst;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    // Every declared field is copied, whether serialized or not. Reference values
                    // that Remap passes through unchanged, such as dictionaries and plain objects,
                    // are shared with the original. Unity copies only serialized fields and leaves
                    // the others at their initial values.
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
            if (dst is MonoBehaviour mb)
            {
                mb.awoken = mb.started = false;
            }
        }

        // Objects in the copied tree map to their copies; events are fresh and empty; delegates are
        // not carried over (Unity does not serialize them); arrays and lists are copied element-wise.
        private static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out object copy) ? copy : o;
                case UnityEventBase e:
                    return Activator.CreateInstance(e.GetType(), true);
                case Delegate _:
                    return null;
                case Array a when a.Rank == 1:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(Remap(a.GetValue(i), map), i);
                    }
                    return array;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copied = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        copied.Add(Remap(item, map));
                    }
                    return copied;
                default:
                    return value;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => CheckDone();

        protected virtual bool CheckDone() => true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Routine r;

        internal Coroutine(Routine r) => this.r = r;
    }

    // Layout files: Resources/<path>.txt, one line per node: "node/path Component Component ...".
    public class TextAsset : Object
    {
        public string text { get; set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type))
            {
                return ((GameObject)Load(path, typeof(GameObject))).GetComponent(type);
            }
            string key = type.Name + ":" + path;
            if (!(cache.TryGetValue(key, out Object made) && made))
            {
                // A missing audio clip, texture, sprite or material still yields a fresh blank
                // asset named after the path. A missing layout yields a node with a blank
                // SpriteRenderer. Unity's Resources.Load returns null for a path that has no
                // asset.
                made = type == typeof(GameObject) || type == typeof(Object) ? LoadLayout(path)
                    : type == typeof(AudioClip) ? new AudioClip { name = path }
                    : typeof(Texture).IsAssignableFrom(type) ? new Texture2D(1, 1) { name = path }
                    : type == typeof(Sprite) ? BlankSprite(path)
                    : type == typeof(Material) ? new Material { name = path }
                    : type == typeof(TextAsset) ? LoadText(path)
                    : null;
                cache[key] = made;
            }
            return made;
        }

        private static TextAsset LoadText(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }

        private static Sprite BlankSprite(string path)
        {
            Sprite sprite = Sprite.Create(new Texture2D(1, 1) { name = path }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = path;
            return sprite;
        }

        // The node path runs up to the last token holding a '/' (so inner names may hold spaces);
        // the rest of the line are component names. "." is the root.
        private static GameObject LoadLayout(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
            if (!File.Exists(file))
            {
                root.AddComponent<SpriteRenderer>().sprite = BlankSprite(path);
                return root;
            }
            foreach (string line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                string[] tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                int last = Math.Max(0, Array.FindLastIndex(tokens, t => t.Contains('/')));
                Transform node = root.tr;
                foreach (string part in string.Join(" ", tokens, 0, last + 1).Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    Transform child = part == "." ? node : node.Find(part);
                    if (child is null)
                    {
                        child = new GameObject(part, false).tr;
                        child.SetParent(node, false);
                    }
                    node = child;
                }
                foreach (string name in tokens.Skip(last + 1).Where(n => n != "Transform" && n != "RectTransform"))
                {
                    // "inactive" starts the node hidden; "_Name=1.5" is a float of its graphic's material.
                    if (name == "inactive" || name.Contains('='))
                    {
                        if (name == "inactive") node.go.SetActive(false);
                        else node.go.GetComponent<UI.Graphic>().material.SetFloat(name.Split('=')[0], float.Parse(name.Split('=')[1], CultureInfo.InvariantCulture));
                        continue;
                    }
                    node.go.AddComponent(ComponentType(name) ?? throw new InvalidDataException(file + ": unknown component type '" + name + "'"));
                }
            }
            return root;
        }

        // By simple or full name among non-abstract Component types of the loaded assemblies, UnityEngine.* first.
        private static Type ComponentType(string name)
        {
            if (!componentTypes.TryGetValue(name, out Type found))
            {
                Assembly engine = typeof(Component).Assembly;
                found = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
                    .SelectMany(Types)
                    .Where(t => (t.Name == name || t.FullName == name) && !t.IsAbstract && !t.ContainsGenericParameters
                        && typeof(Component).IsAssignableFrom(t))
                    .OrderBy(t => IsEngine(t) ? 0 : 1)
                    .FirstOrDefault();
                if (found is not null)
                {
                    componentTypes[name] = found;
                }
            }
            return found;
        }

        private static IEnumerable<Type> Types(Assembly asm)
        {
            try
            {
                return asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t is not null);
            }
        }

        private static bool IsEngine(Type t) => t.Namespace == "UnityEngine" || (t.Namespace ?? "").StartsWith("UnityEngine.");
    }

    // In memory; when PLAYERPREFS_FILE names a file, loaded from it at first use and written on every change.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values = new Dictionary<string, object>();
        private static string file;
        private static bool loaded;

        private static Dictionary<string, object> Store()
        {
            string f = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
            f = string.IsNullOrEmpty(f) ? null : f;
            if (loaded && f == file)
            {
                return values;
            }
            loaded = true;
            file = f;
            values = new Dictionary<string, object>();
            if (f is not null && File.Exists(f))
            {
                foreach (KeyValuePair<string, string[]> kv in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(f)))
                {
                    string v = kv.Value[1];
                    values[kv.Key] = kv.Value[0] == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
                        : kv.Value[0] == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : v;
                }
            }
            return values;
        }

        private static T Get<T>(string key, T defaultValue) => Store().TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        private static void Change(Action<Dictionary<string, object>> change)
        {
            change(Store());
            Save();
        }

        public static bool HasKey(string key) => Store().ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Change(d => d[key] = value);
        public static void SetFloat(string key, float value) => Change(d => d[key] = value);
        public static void SetString(string key, string value) => Change(d => d[key] = value ?? "");
        public static void DeleteKey(string key) => Change(d => d.Remove(key));

        public static void Save()
        {
            Store();
            if (file is null)
            {
                return;
            }
            Dictionary<string, string[]> data = values.ToDictionary(kv => kv.Key, kv => kv.Value switch
            {
                int i => new[] { "int", i.ToString(CultureInfo.InvariantCulture) },
                float x => new[] { "float", x.ToString(CultureInfo.InvariantCulture) },
                _ => new[] { "string", (string)kv.Value },
            });
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, JsonSerializer.Serialize(data));
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>
        /// Settable here and set to a local-network value until changed, whereas in Unity it is
        /// read-only and reports the device's actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Nothing is opened here: the URL is only recorded in OpenedURLs and printed, unlike
        /// Unity, which hands it to the operating system.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("[OpenURL] " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, with fixed portrait defaults, whereas Unity's Screen.width and
        /// Screen.height are read-only and report the real window size.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Input
    {
        /// <summary>
        /// Set by the caller here and never updated from a device, whereas Unity's value is
        /// read-only and follows the pointer.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
    }

    public class Camera : Behaviour
    {
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    // Plain 2-D: world space is screen space.
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Subtracts only the rectangle's world position, ignoring its scale, rotation, pivot
            // and the camera, and always reports a hit. Unity maps the point into the rectangle's
            // local space through its full transform and returns false when the point misses the
            // rectangle's plane.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        /// <summary>
        /// Compares components exactly, whereas Unity's Vector2 == treats vectors within a tiny
        /// distance of each other as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public override bool Equals(object other) => other is Vector2 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        /// <summary>
        /// Compares components exactly, whereas Unity's Vector3 == treats vectors closer than about
        /// 1e-5 as equal. Values that differ only by rounding are therefore unequal here but equal
        /// in Unity.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);

        public override bool Equals(object other) => other is Vector3 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

        public static Vector4 zero => new Vector4(0, 0, 0, 0);
        public static Vector4 one => new Vector4(1, 1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z + w * w);

        public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
        public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);
        public static Vector4 operator /(Vector4 a, float d) => new Vector4(a.x / d, a.y / d, a.z / d, a.w / d);
        public static bool operator ==(Vector4 a, Vector4 b) => a.x == b.x && a.y == b.y && a.z == b.z && a.w == b.w;
        public static bool operator !=(Vector4 a, Vector4 b) => !(a == b);

        public override bool Equals(object other) => other is Vector4 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static Color white => new Color(1, 1, 1, 1);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored and the sprite keeps no pivot, unlike Unity, which stores
        /// it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, name = texture?.name };
    }

    public class Texture : Object
    {
        protected Texture()
        {
        }

        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) => (this.width, this.height) = (width, height);
    }

    public class Renderer : Component
    {
        private Material mat;

        public int sortingOrder { get; set; }
        public bool enabled { get; set; } = true;

        public Material material
        {
            // The first read creates a blank Material for this renderer, whereas Unity returns a
            // per-renderer copy of the renderer's shared material.
            get => mat ??= new Material();
            set => mat = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    // Shader properties are kept in dictionaries; an unknown name reads as zero.
    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 v) ? v : Vector4.zero;
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic,
    }

    public struct CharacterInfo
    {
        public int advance;
    }

    // Every glyph advances half the font size.
    public sealed class Font : Object
    {
        /// <summary>
        /// Reports success for every character and size, whereas Unity returns false for characters
        /// not yet requested into the font texture.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style = FontStyle.Normal)
        {
            info = new CharacterInfo { advance = (int)Math.Round(size / 2.0, MidpointRounding.AwayFromZero) };
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity renders the requested characters into the font
        /// texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying turns true whenever a clip is set and stays true until Stop, because no
        /// playback time passes here. In Unity it turns false when a non-looping clip ends. Volume,
        /// loop and mute have no effect in this stub.
        /// </summary>
        public void Play() => isPlaying = clip is not null;
        public void Stop() => isPlaying = false;

        /// <summary>
        /// Plays nothing in this stub, whereas Unity plays the clip once alongside whatever the
        /// source is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
    }
}
