// Stand-in for BDFramework (UFlux UI manager and props, DataListener, ScreenView, ResourceMgr, Mgr,
// BDebug, IEnumeratorTool): the game framework's UI, data and screen plumbing, over the engine stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public static class BDebug
{
    public static void Log(string s)
    {
        Debug.Log(s);
    }

    public static void Log(string s, string color)
    {
        Debug.Log(s);
    }
}

public static class IEnumeratorTool
{
    public static int StartCoroutine(IEnumerator e)
    {
        return Engine.StartCoroutine(e);
    }

    public static void StopCoroutine(int id)
    {
        Engine.StopCoroutine(id);
    }
}

namespace BDFramework.Mgr
{
    // Singleton base; V is the attribute the manager registers types by.
    public class ManagerBase<T, V> where T : ManagerBase<T, V>, new() where V : Attribute
    {
        private static T inst;

        public static T Inst
        {
            get { return inst ?? (inst = new T()); }
        }

        // Every non-abstract class in the assemblies carrying V, with its attribute.
        protected static List<KeyValuePair<V, Type>> FindTypes(Assembly[] assemblies)
        {
            List<KeyValuePair<V, Type>> found = new List<KeyValuePair<V, Type>>();
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in LoadableTypes(assembly))
                {
                    V attr = type.IsClass && !type.IsAbstract ? type.GetCustomAttribute<V>(false) : null;
                    if (attr != null)
                    {
                        found.Add(new KeyValuePair<V, Type>(attr, type));
                    }
                }
            }
            return found;
        }

        internal static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}

namespace BDFramework.ResourceMgr
{
    public static class BResources
    {
        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            return Resources.Load<T>(path);
        }

        // Loads at once and calls back before returning.
        public static void AsyncLoad<T>(string path, Action<T> callback) where T : UnityEngine.Object
        {
            T asset = Resources.Load<T>(path);
            if (callback != null)
            {
                callback(asset);
            }
        }
    }
}

namespace BDFramework.DataListener
{
    // The registry of named services. A class (not static) because callers declare locals of it.
    public class DataListenerServer
    {
        private static readonly Dictionary<string, DataListenerService> services = new Dictionary<string, DataListenerService>();

        protected DataListenerServer()
        {
        }

        // Returns the service of that name, making it the first time.
        public static DataListenerService Create(string name)
        {
            DataListenerService service;
            if (!services.TryGetValue(name, out service))
            {
                service = new DataListenerService();
                services[name] = service;
            }
            return service;
        }

        public static DataListenerService GetService(string name)
        {
            DataListenerService service;
            services.TryGetValue(name, out service);
            return service;
        }
    }

    // One keyed data store with listeners. Keys are enum member names, so the same name under two
    // enums is one key.
    public class DataListenerService : DataListenerServer
    {
        private class Listener
        {
            public int Order;
            public Delegate Original;
            public Action<object> Call;
        }

        private class Entry
        {
            public object Value;
            public readonly List<Listener> Listeners = new List<Listener>();
        }

        private readonly Dictionary<string, Entry> data = new Dictionary<string, Entry>();

        internal DataListenerService()
        {
        }

        public void AddData(Enum key)
        {
            GetEntry(key);
        }

        public T GetData<T>(Enum key)
        {
            Entry entry;
            if (!data.TryGetValue(key.ToString(), out entry) || entry.Value == null)
            {
                return default(T);
            }
            return (T)entry.Value;
        }

        // Stores the value; calls the key's listeners when it changed or when isTriggerCallback is set.
        // Values are compared as objects, so a boxed number is new each time (the menu buttons post
        // the same window id again to close the window they opened); strings compare by text.
        public void SetData(Enum key, object value, bool isTriggerCallback = false)
        {
            Entry entry = GetEntry(key);
            object old = entry.Value;
            bool changed = value is string ? !value.Equals(old) : !ReferenceEquals(value, old);
            entry.Value = value;
            if (!changed && !isTriggerCallback)
            {
                return;
            }
            foreach (Listener listener in entry.Listeners.ToArray())
            {
                if (entry.Listeners.Contains(listener))
                {
                    listener.Call(value);
                }
            }
        }

        public void AddListener(Enum key, Action<object> action, int order = 0)
        {
            Add(key, order, action, action);
        }

        public void AddListener<T>(Enum key, Action<T> action, int order = 0)
        {
            Add(key, order, action, o => action(o == null ? default(T) : (T)o));
        }

        public void RemoveListener<T>(Enum key, Action<T> action)
        {
            Remove(key, action);
        }

        private Entry GetEntry(Enum key)
        {
            string name = key.ToString();
            Entry entry;
            if (!data.TryGetValue(name, out entry))
            {
                entry = new Entry();
                data[name] = entry;
            }
            return entry;
        }

        // Kept sorted by order, then registration order.
        private void Add(Enum key, int order, Delegate original, Action<object> call)
        {
            List<Listener> listeners = GetEntry(key).Listeners;
            int i = listeners.Count;
            while (i > 0 && listeners[i - 1].Order > order)
            {
                i--;
            }
            listeners.Insert(i, new Listener { Order = order, Original = original, Call = call });
        }

        private void Remove(Enum key, Delegate action)
        {
            List<Listener> listeners = GetEntry(key).Listeners;
            int i = listeners.FindIndex(l => Equals(l.Original, action));
            if (i >= 0)
            {
                listeners.RemoveAt(i);
            }
        }
    }

    public static class DataListenerTools
    {
        public static void AddData(DataListenerService service, Enum key)
        {
            Check(service).AddData(key);
        }

        public static void SetData(DataListenerService service, Enum key, object value)
        {
            Check(service).SetData(key, value);
        }

        public static void SetData(DataListenerService service, Enum key, object value, bool isTriggerCallback)
        {
            Check(service).SetData(key, value, isTriggerCallback);
        }

        public static void AddListener(DataListenerService service, Enum key, Action<object> action)
        {
            Check(service).AddListener(key, action);
        }

        public static void AddListener(DataListenerService service, Enum key, Action<object> action, int order)
        {
            Check(service).AddListener(key, action, order);
        }

        public static void AddListener<T>(DataListenerService service, Enum key, Action<T> action)
        {
            Check(service).AddListener(key, action);
        }

        public static void AddListener<T>(DataListenerService service, Enum key, Action<T> action, int order)
        {
            Check(service).AddListener(key, action, order);
        }

        public static void RemoveListener<T>(DataListenerService service, Enum key, Action<T> action)
        {
            Check(service).RemoveListener(key, action);
        }

        private static DataListenerService Check(DataListenerService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service", "no such DataListenerService");
            }
            return service;
        }
    }
}

namespace BDFramework.UFlux.View.Props
{
    public class PropsBase
    {
    }
}

namespace BDFramework.UFlux
{
    using BDFramework.Mgr;
    using BDFramework.ResourceMgr;
    using BDFramework.UFlux.View.Props;

    public enum UILayer
    {
        Bottom,
        Center,
        Top
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UIAttribute : Attribute
    {
        public UIAttribute(int tag, string resPath)
        {
            Tag = tag;
            ResPath = resPath;
        }

        // An enum member (any int-convertible value).
        public UIAttribute(object tag, string resPath) : this(Convert.ToInt32(tag), resPath)
        {
        }

        public int Tag { get; private set; }

        public string ResPath { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class UIMessageAttribute : Attribute
    {
        public UIMessageAttribute(int message)
        {
            Message = message;
        }

        public UIMessageAttribute(object message) : this(Convert.ToInt32(message))
        {
        }

        public int Message { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TransformPathAttribute : Attribute
    {
        public string path;

        public TransformPathAttribute()
        {
        }

        public TransformPathAttribute(string path)
        {
            this.path = path;
        }
    }

    // Sets `memberName` of the component of `type` at the field's [TransformPath] to the field's value.
    [AttributeUsage(AttributeTargets.Field)]
    public class ComponentValueBindAttribute : Attribute
    {
        public ComponentValueBindAttribute(Type type, string memberName)
        {
            Type = type;
            MemberName = memberName;
        }

        public Type Type { get; private set; }

        public string MemberName { get; private set; }
    }

    // The prefab of a Component<TProps>. The flag's meaning does not show in the callers; it is kept only.
    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentAttribute : Attribute
    {
        public ComponentAttribute(string resPath, bool flag)
        {
            ResPath = resPath;
            Flag = flag;
        }

        public string ResPath { get; private set; }

        public bool Flag { get; private set; }
    }

    public class UIMessageData
    {
        public UIMessageData(Enum name, object data)
        {
            Name = name;
            Data = data;
        }

        public Enum Name { get; private set; }

        public object Data { get; private set; }

        public T GetData<T>()
        {
            return Data == null ? default(T) : (T)Data;
        }
    }

    // A piece of UI made from its [Component] prefab, one per element of a props list.
    public class Component<T> where T : PropsBase
    {
        public Transform Transform { get; internal set; }

        public T Props { get; internal set; }
    }

    public class AWindow
    {
        // Wraps a new copy of the prefab at path, inactive under UIRoot.
        public AWindow(string path)
        {
            GameObject prefab = BResources.Load<GameObject>(path);
            GameObject go = UnityEngine.Object.Instantiate(prefab, UIManager.Inst.UIRoot);
            go.name = prefab.name;
            go.SetActive(false);
            Transform = go.transform;
        }

        public AWindow(Transform transform)
        {
            Transform = transform;
        }

        public Transform Transform { get; private set; }

        public bool IsOpen { get; internal set; }

        public virtual void Init()
        {
        }

        public virtual void Open()
        {
            IsOpen = true;
            Transform.gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            IsOpen = false;
            Transform.gameObject.SetActive(false);
        }

        public virtual void Update()
        {
        }

        public virtual void Destroy()
        {
            IsOpen = false;
            if (Transform != null)
            {
                UnityEngine.Object.Destroy(Transform.gameObject);
            }
        }

        internal virtual void RenderProps()
        {
        }

        // Fills each [TransformPath] field: Transform/GameObject get the node, component types
        // get that component of the node. Missing nodes or components are logged.
        internal void BindTransformPaths()
        {
            for (Type type = GetType(); type != null && type != typeof(AWindow); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    TransformPathAttribute attr = field.GetCustomAttribute<TransformPathAttribute>();
                    if (attr == null)
                    {
                        continue;
                    }
                    Transform node = Transform.Find(attr.path);
                    if (node == null)
                    {
                        BDebug.Log("[UIManager] " + GetType().Name + ": no node at \"" + attr.path + "\" for field " + field.Name, "red");
                        continue;
                    }
                    Type fieldType = field.FieldType;
                    if (fieldType == typeof(GameObject))
                    {
                        field.SetValue(this, node.gameObject);
                    }
                    else if (typeof(Transform).IsAssignableFrom(fieldType) && fieldType.IsInstanceOfType(node))
                    {
                        field.SetValue(this, node);
                    }
                    else if (typeof(UnityEngine.Component).IsAssignableFrom(fieldType))
                    {
                        UnityEngine.Component component = node.GetComponent(fieldType);
                        if (component == null)
                        {
                            BDebug.Log("[UIManager] " + GetType().Name + ": no " + fieldType.Name + " at \"" + attr.path + "\" for field " + field.Name, "red");
                            continue;
                        }
                        field.SetValue(this, component);
                    }
                    else
                    {
                        BDebug.Log("[UIManager] " + GetType().Name + ": field " + field.Name + " of type " + fieldType.Name + " cannot be bound", "red");
                    }
                }
            }
        }
    }

    public class AWindow<T> : AWindow where T : PropsBase, new()
    {
        private readonly Dictionary<string, List<GameObject>> made = new Dictionary<string, List<GameObject>>();

        public AWindow(string path) : base(path)
        {
            Props = new T();
        }

        public AWindow(Transform transform) : base(transform)
        {
            Props = new T();
        }

        public T Props { get; set; }

        internal override void RenderProps()
        {
            PropsRenderer.Render(Props, Transform, made, GetType().Assembly);
        }
    }

    // Writes props onto a node tree by [TransformPath] + [ComponentValueBind]; a List<TProps> field
    // makes one Component<TProps> (from its [Component] prefab) per element under its node.
    internal static class PropsRenderer
    {
        internal static void Render(object props, Transform root, Dictionary<string, List<GameObject>> made, Assembly assembly)
        {
            if (props == null || root == null)
            {
                return;
            }
            foreach (FieldInfo field in props.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                TransformPathAttribute path = field.GetCustomAttribute<TransformPathAttribute>();
                if (path == null)
                {
                    continue;
                }
                Transform node = root.Find(path.path);
                if (node == null)
                {
                    BDebug.Log("[UFlux] " + props.GetType().Name + ": no node at \"" + path.path + "\"", "red");
                    continue;
                }
                object value = field.GetValue(props);
                ComponentValueBindAttribute bind = field.GetCustomAttribute<ComponentValueBindAttribute>();
                if (bind != null)
                {
                    SetMember(node, bind, value, props.GetType().Name + "." + field.Name);
                }
                else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    RenderList(node, path.path, (IList)value, field.FieldType.GetGenericArguments()[0], made, assembly);
                }
            }
        }

        private static void SetMember(Transform node, ComponentValueBindAttribute bind, object value, string what)
        {
            UnityEngine.Component component = node.GetComponent(bind.Type);
            if (component == null)
            {
                BDebug.Log("[UFlux] " + what + ": no " + bind.Type.Name + " at " + node.name, "red");
                return;
            }
            PropertyInfo property = bind.Type.GetProperty(bind.MemberName);
            FieldInfo field = property == null ? bind.Type.GetField(bind.MemberName) : null;
            Type memberType = property != null ? property.PropertyType : field != null ? field.FieldType : null;
            if (memberType == null)
            {
                BDebug.Log("[UFlux] " + what + ": " + bind.Type.Name + " has no member " + bind.MemberName, "red");
                return;
            }
            if (value != null && !memberType.IsInstanceOfType(value))
            {
                value = memberType == typeof(string) ? value.ToString() : Convert.ChangeType(value, memberType);
            }
            if (property != null)
            {
                property.SetValue(component, value);
            }
            else
            {
                field.SetValue(component, value);
            }
        }

        private static void RenderList(Transform node, string key, IList list, Type propsType, Dictionary<string, List<GameObject>> made, Assembly assembly)
        {
            List<GameObject> old;
            if (made.TryGetValue(key, out old))
            {
                foreach (GameObject go in old)
                {
                    if (go != null)
                    {
                        UnityEngine.Object.DestroyImmediate(go);
                    }
                }
            }
            List<GameObject> items = new List<GameObject>();
            made[key] = items;
            if (list == null || list.Count == 0)
            {
                return;
            }
            Type baseType = typeof(Component<>).MakeGenericType(propsType);
            Type componentType = new[] { assembly, propsType.Assembly }.Distinct()
                .SelectMany(a => ManagerBase<UIManager, UIAttribute>.LoadableTypes(a))
                .FirstOrDefault(t => !t.IsAbstract && baseType.IsAssignableFrom(t));
            ComponentAttribute attr = componentType == null ? null : componentType.GetCustomAttribute<ComponentAttribute>();
            if (attr == null)
            {
                BDebug.Log("[UFlux] no Component<" + propsType.Name + "> with a [Component] prefab", "red");
                return;
            }
            GameObject prefab = BResources.Load<GameObject>(attr.ResPath);
            PropertyInfo transformProperty = baseType.GetProperty("Transform");
            PropertyInfo propsProperty = baseType.GetProperty("Props");
            foreach (object element in list)
            {
                GameObject go = UnityEngine.Object.Instantiate(prefab, node);
                go.name = prefab.name;
                items.Add(go);
                object component = Activator.CreateInstance(componentType);
                transformProperty.SetValue(component, go.transform);
                propsProperty.SetValue(component, element);
                Render(element, go.transform, new Dictionary<string, List<GameObject>>(), assembly);
            }
        }
    }

    public class UIManager : ManagerBase<UIManager, UIAttribute>
    {
        private static readonly string[] LayerNames = { "Bottom", "Center", "Top" };

        private readonly Dictionary<int, KeyValuePair<UIAttribute, Type>> registered = new Dictionary<int, KeyValuePair<UIAttribute, Type>>();
        private readonly Dictionary<int, AWindow> windows = new Dictionary<int, AWindow>();
        private Transform uiRoot;

        public UIManager()
        {
            Engine.Ticked += UpdateWindows;
        }

        // The scene object "UIRoot" (made if missing), with its layer nodes Bottom, Center, Top.
        internal Transform UIRoot
        {
            get
            {
                if (uiRoot == null)
                {
                    GameObject root = GameObject.Find("UIRoot");
                    if (root == null)
                    {
                        BDebug.Log("[UIManager] no scene object UIRoot; making one");
                        root = new GameObject("UIRoot");
                    }
                    uiRoot = root.transform;
                }
                foreach (string layer in LayerNames)
                {
                    if (uiRoot.Find(layer) == null)
                    {
                        new GameObject(layer).transform.SetParent(uiRoot, false);
                    }
                }
                return uiRoot;
            }
        }

        // Registers the [UI] windows of the assemblies; windows loaded before are dropped.
        public void Init(params Assembly[] assemblies)
        {
            foreach (AWindow window in windows.Values)
            {
                if (window.Transform != null)
                {
                    UnityEngine.Object.Destroy(window.Transform.gameObject);
                }
            }
            windows.Clear();
            registered.Clear();
            uiRoot = null;
            foreach (KeyValuePair<UIAttribute, Type> pair in FindTypes(assemblies))
            {
                if (!typeof(AWindow).IsAssignableFrom(pair.Value))
                {
                    continue;
                }
                if (registered.ContainsKey(pair.Key.Tag))
                {
                    BDebug.Log("[UIManager] window id " + pair.Key.Tag + " registered twice: " + registered[pair.Key.Tag].Value.Name + ", " + pair.Value.Name, "red");
                    continue;
                }
                registered[pair.Key.Tag] = pair;
            }
        }

        public AWindow GetWindow(Enum id)
        {
            AWindow window;
            windows.TryGetValue(Convert.ToInt32(id), out window);
            return window;
        }

        public void LoadWindow(Enum uiIndex)
        {
            Load(uiIndex, "LoadWindow");
        }

        public void ShowWindow(Enum index, bool resetMask = true, UILayer layer = UILayer.Bottom)
        {
            AWindow window = Load(index, "ShowWindow");
            if (window == null)
            {
                return;
            }
            Transform layerNode = UIRoot.Find(layer.ToString());
            window.Transform.SetParent(layerNode, false);
            window.Transform.SetAsLastSibling();
            window.Transform.gameObject.SetActive(true);
            window.IsOpen = true;
            window.RenderProps();
            window.Open();
        }

        public void CloseWindow(Enum uiIndex)
        {
            AWindow window = GetWindow(uiIndex);
            if (window == null)
            {
                if (!registered.ContainsKey(Convert.ToInt32(uiIndex)))
                {
                    BDebug.Log("[UIManager] CloseWindow: window " + uiIndex + " is not registered");
                }
                return;
            }
            if (window.IsOpen)
            {
                window.Close();
            }
            window.IsOpen = false;
            if (window.Transform != null)
            {
                window.Transform.gameObject.SetActive(false);
            }
        }

        // Calls the window's [UIMessage] methods whose message equals data.Name.
        public void SendMessage(Enum uiIndex, UIMessageData data)
        {
            AWindow window = Load(uiIndex, "SendMessage");
            if (window == null)
            {
                return;
            }
            int message = Convert.ToInt32(data.Name);
            bool handled = false;
            for (Type type = window.GetType(); type != null && type != typeof(AWindow); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    UIMessageAttribute attr = method.GetCustomAttribute<UIMessageAttribute>();
                    if (attr != null && attr.Message == message)
                    {
                        handled = true;
                        Invoke(method, window, data);
                    }
                }
            }
            if (!handled)
            {
                BDebug.Log("[UIManager] " + window.GetType().Name + " has no [UIMessage] for " + data.Name + " (" + message + ")");
            }
        }

        // Returns the loaded window, loading a registered one on demand; logs an unregistered id.
        private AWindow Load(Enum id, string caller)
        {
            int tag = Convert.ToInt32(id);
            AWindow window;
            if (windows.TryGetValue(tag, out window))
            {
                if (window.Transform != null)
                {
                    return window;
                }
                // Its node was destroyed (e.g. the scene was reset): made again below.
                windows.Remove(tag);
            }
            KeyValuePair<UIAttribute, Type> reg;
            if (!registered.TryGetValue(tag, out reg))
            {
                BDebug.Log("[UIManager] " + caller + ": window " + id + " (" + tag + ") is not registered");
                return null;
            }
            try
            {
                window = (AWindow)Activator.CreateInstance(reg.Value, reg.Key.ResPath);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            windows[tag] = window;
            window.BindTransformPaths();
            window.Init();
            window.RenderProps();
            return window;
        }

        private void UpdateWindows(float deltaTime)
        {
            foreach (AWindow window in windows.Values.ToArray())
            {
                if (window.IsOpen && window.Transform != null)
                {
                    try
                    {
                        window.Update();
                    }
                    catch (Exception e)
                    {
                        // Logged like an engine Update failure; the other windows go on.
                        Debug.LogError(e);
                    }
                }
            }
        }

        private static void Invoke(MethodInfo method, object target, object arg)
        {
            try
            {
                method.Invoke(target, new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}

namespace BDFramework.ScreenView
{
    using BDFramework.Mgr;

    public interface IScreenView
    {
        int Name { get; }

        bool IsLoad { get; }

        void BeginInit();

        void BeginExit();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ScreenViewAttribute : Attribute
    {
        public ScreenViewAttribute(int tag)
        {
            Tag = tag;
        }

        public int Tag { get; private set; }
    }

    // Navigation between screen views: BeginExit on the current one, BeginInit on the next.
    public class ScreenViewLayer
    {
        internal readonly Dictionary<int, Type> registered = new Dictionary<int, Type>();
        private readonly Dictionary<int, IScreenView> views = new Dictionary<int, IScreenView>();

        public IScreenView Current { get; private set; }

        public void BeginNavTo(Enum name)
        {
            int tag = Convert.ToInt32(name);
            Type type;
            if (!registered.TryGetValue(tag, out type))
            {
                BDebug.Log("[ScreenViewManager] screen view " + name + " (" + tag + ") is not registered", "red");
                return;
            }
            IScreenView next;
            if (!views.TryGetValue(tag, out next))
            {
                next = (IScreenView)Activator.CreateInstance(type);
                views[tag] = next;
            }
            IScreenView current = Current;
            Current = next;
            if (current != null)
            {
                current.BeginExit();
            }
            next.BeginInit();
        }
    }

    public class ScreenViewManager : ManagerBase<ScreenViewManager, ScreenViewAttribute>
    {
        public ScreenViewManager()
        {
            MainLayer = new ScreenViewLayer();
        }

        public ScreenViewLayer MainLayer { get; private set; }

        // Registers the [ScreenView] classes of the assemblies; screen views made before are dropped.
        public void Init(params Assembly[] assemblies)
        {
            MainLayer = new ScreenViewLayer();
            foreach (KeyValuePair<ScreenViewAttribute, Type> pair in FindTypes(assemblies))
            {
                if (typeof(IScreenView).IsAssignableFrom(pair.Value))
                {
                    MainLayer.registered[pair.Key.Tag] = pair.Value;
                }
            }
        }
    }
}
