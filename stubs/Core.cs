// Stand-in for the Unity engine's core (UnityEngine.dll): objects, components, the hierarchy, the
// script lifecycle, Invoke, Time, Input and scene loading. EngineLoop is the player's own loop: the
// host registers its scene builders there and runs frames. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// The id is the runtime's identity hash code, which two live objects can share, while
        /// Unity's instance ids are unique among loaded objects.
        /// </summary>
        public int GetInstanceID()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Gives the bare name, where Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = ReferenceEquals(a, null) || a._destroyed;
            bool bIsNull = ReferenceEquals(b, null) || b._destroyed;
            return aIsNull || bIsNull ? aIsNull && bIsNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        /// <summary>
        /// Only a GameObject can be cloned here: a component as original throws
        /// InvalidCastException, while Unity clones the component's whole GameObject and returns
        /// the copied component.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = (GameObject)original;
            return EngineLoop.Clone(source, source.transform.localPosition, source.transform.localRotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineLoop.Clone((GameObject)original, position, rotation);
        }

        /// <summary>
        /// A component passed here throws InvalidCastException instead of being removed from its
        /// GameObject as in Unity; a GameObject goes at the end of the frame, as in Unity.
        /// </summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.ToDestroy.Add((GameObject)obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// Only components are collected, so asking for GameObject gives an empty array, unlike
        /// Unity.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in EngineLoop.Objects)
            {
                if (go.activeInHierarchy)
                {
                    go.Collect(found, false, false);
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                Refresh();
            }
        }

        internal virtual void Refresh()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _onEnableCalled;
        internal bool _started;

        internal bool IsRunning
        {
            get { return !_destroyed && _enabled && gameObject.activeInHierarchy; }
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.Invokes.Add(new EngineLoop.Invocation { Target = this, Method = methodName, Time = EngineLoop.Now + time });
        }

        public bool IsInvoking(string methodName)
        {
            return EngineLoop.Invokes.Exists(delegate (EngineLoop.Invocation invocation) { return invocation.Target == this && invocation.Method == methodName; });
        }

        internal override void Refresh()
        {
            if (gameObject._asset || EngineLoop.Loading)
            {
                return;
            }
            if (!_awoken && !_destroyed && gameObject.activeInHierarchy)
            {
                _awoken = true;
                Call("Awake");
            }
            if (IsRunning != _onEnableCalled)
            {
                _onEnableCalled = !_onEnableCalled;
                Call(_onEnableCalled ? "OnEnable" : "OnDisable");
            }
        }

        internal void Call(string methodName, params object[] args)
        {
            MethodInfo method = EngineLoop.FindMethod(GetType(), methodName);
            if (method != null)
            {
                method.Invoke(this, method.GetParameters().Length == 0 ? null : args);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        internal bool _active = true;
        internal bool _asset;

        public int layer;
        public string tag = "Untagged";

        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool isRect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = (Transform)Attach(isRect ? new RectTransform() : new Transform());
            EngineLoop.Objects.Add(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
            return component;
        }

        /// <summary>
        /// RequireComponent attributes are not read, so required components are not added as Unity
        /// adds them.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            Component component = Attach((Component)Activator.CreateInstance(componentType));
            EngineLoop.Refresh(this);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public bool activeSelf
        {
            get { return _active; }
        }

        public bool activeInHierarchy
        {
            get { return _active && (transform._parent == null || transform._parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            _active = value;
            EngineLoop.Refresh(this);
        }

        /// <summary>
        /// A tag that is not defined simply gives false here, where Unity logs an error.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T GetComponent<T>() where T : Component
        {
            T[] found = GetComponents<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> found = new List<T>();
            Collect(found, false, false);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(found, true, includeInactive);
            }
            return found.ToArray();
        }

        // Only active objects unless asked, depth first, as the engine's own searches.
        internal void Collect<T>(List<T> found, bool withChildren, bool includeInactive) where T : Object
        {
            foreach (Component component in _components)
            {
                if (component is T)
                {
                    found.Add(component as T);
                }
            }
            if (!withChildren)
            {
                return;
            }
            foreach (Transform child in transform._children)
            {
                if (includeInactive || child.gameObject._active)
                {
                    child.gameObject.Collect(found, true, includeInactive);
                }
            }
        }

        /// <summary>
        /// A method that no behaviour has is silently skipped, where Unity's default option logs an
        /// error for a message without a receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in _components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.Call(methodName, value);
                }
            }
        }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                // Only world position and rotation are kept, while Unity also keeps world scale;
                // moving under an inactive parent here sends no OnDisable.
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                if (_parent != null)
                {
                    _parent._children.Remove(this);
                }
                _parent = value;
                if (value != null)
                {
                    value._children.Add(this);
                }
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get
            {
                return _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            }
            set
            {
                if (_parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = _parent.lossyScale;
                localPosition = Vector3.Scale(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), new Vector3(1 / scale.x, 1 / scale.y, 1 / scale.z));
            }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public bool IsChildOf(Transform parent)
        {
            return this == parent || (_parent != null && _parent.IsChildOf(parent));
        }
    }

    public class RectTransform : Transform
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// Holds one type, where Unity's attribute also takes two or three.
        /// </summary>
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Application
    {
        /// <summary>
        /// An environment variable decides the path first; in Unity the value is fixed by the
        /// platform and the project.
        /// </summary>
        public static string persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "Game");

        // The swap happens at the end of the frame, as in the engine.
        public static void LoadLevel(string name)
        {
            EngineLoop.LevelToLoad = name;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        // Nothing is drawn here.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public enum KeyCode
    {
        None = 0,
        E = 101,
        R = 114
    }

    // Keys in KeysDown are down for the frame that follows; axes keep the value that the host sets.
    public static class Input
    {
        public static List<KeyCode> KeysDown = new List<KeyCode>();
        public static Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        /// <summary>
        /// An axis the host never set gives 0, where Unity throws ArgumentException for an axis
        /// that is not set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            Axes.TryGetValue(axisName, out value);
            return value;
        }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static int Range(int min, int max)
        {
            return _random.Next(min, max);
        }

        /// <summary>
        /// NextDouble stays below 1, so max itself never comes out, while Unity's float Range can
        /// return max.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }

    // The player's loop: scene loading through the host's builders, and one frame of 0.02 s a call.
    public static class EngineLoop
    {
        public class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public double Time;
        }

        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        internal static List<GameObject> Objects = new List<GameObject>();
        internal static List<GameObject> ToDestroy = new List<GameObject>();
        internal static List<Invocation> Invokes = new List<Invocation>();
        internal static string LevelToLoad;
        internal static bool Loading;
        internal static double Now;

        private static Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        // Destroys the scene's objects and builds the named scene; Awake and OnEnable follow the build.
        public static void Load(string scene)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform._parent == null)
                {
                    Kill(go);
                }
            }
            Invokes.Clear();
            ToDestroy.Clear();
            Loading = true;
            Scenes[scene]();
            Loading = false;
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform._parent == null)
                {
                    Refresh(go);
                }
            }
            FlushDestroyed();
        }

        // Takes a hierarchy out of the scene: a prefab asset, which gets no lifecycle calls.
        public static GameObject Asset(GameObject root)
        {
            root._asset = true;
            Objects.Remove(root);
            foreach (Transform child in root.transform._children)
            {
                Asset(child.gameObject);
            }
            return root;
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.fixedDeltaTime);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Time.unscaledDeltaTime = Time.fixedDeltaTime;
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Now += Time.deltaTime;

            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in Objects)
            {
                go.Collect(behaviours, false, false);
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.IsRunning && !behaviour._started)
                {
                    behaviour._started = true;
                    behaviour.Call("Start");
                }
            }
            // One FixedUpdate runs each frame whenever time runs, while Unity runs as many fixed
            // steps as scaled time allows, so with timeScale 0.5 Unity would skip about every
            // second frame.
            if (Time.timeScale > 0)
            {
                Pass(behaviours, "FixedUpdate");
            }
            Pass(behaviours, "Update");
            foreach (Invocation invocation in Invokes.ToArray())
            {
                if (invocation.Time <= Now + 1e-6)
                {
                    Invokes.Remove(invocation);
                    if (invocation.Target)
                    {
                        invocation.Target.Call(invocation.Method);
                    }
                }
            }
            foreach (Animator animator in Object.FindObjectsOfType<Animator>())
            {
                if (animator.enabled)
                {
                    animator.Step();
                }
            }
            Pass(behaviours, "LateUpdate");
            Input.KeysDown.Clear();
            FlushDestroyed();
            if (LevelToLoad != null)
            {
                string scene = LevelToLoad;
                LevelToLoad = null;
                Load(scene);
            }
        }

        private static void Pass(List<MonoBehaviour> behaviours, string method)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._started && behaviour.IsRunning)
                {
                    behaviour.Call(method);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo method;
            if (!_methods.TryGetValue(key, out method))
            {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                _methods[key] = method;
            }
            return method;
        }

        internal static void Refresh(GameObject go)
        {
            if (Loading || go._asset)
            {
                return;
            }
            foreach (Component component in go._components.ToArray())
            {
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null)
                {
                    behaviour.Refresh();
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        private static void FlushDestroyed()
        {
            while (ToDestroy.Count > 0)
            {
                GameObject go = ToDestroy[0];
                ToDestroy.RemoveAt(0);
                Kill(go);
            }
        }

        private static void Kill(GameObject go)
        {
            if (go._destroyed)
            {
                return;
            }
            go._active = false;
            Refresh(go);
            // No OnDestroy is called on the behaviours, unlike Unity; only OnDisable reaches them
            // through the refresh above.
            MarkDestroyed(go);
            if (!ReferenceEquals(go.transform._parent, null))
            {
                go.transform._parent._children.Remove(go.transform);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._destroyed = true;
            Objects.Remove(go);
            foreach (Component component in go._components)
            {
                component._destroyed = true;
            }
            foreach (Transform child in go.transform._children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        // Copies a whole hierarchy: public fields copied, references into the copied hierarchy
        // pointed at the copies, private fields fresh.
        internal static GameObject Clone(GameObject source, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, copies);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                Component from = pair.Key as Component;
                if (ReferenceEquals(from, null))
                {
                    continue;
                }
                // Private fields marked SerializeField are left fresh too, though Unity copies
                // them.
                foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    field.SetValue(pair.Value, Remap(field.GetValue(from), copies));
                }
                if (from is Behaviour)
                {
                    ((Behaviour)pair.Value)._enabled = ((Behaviour)from)._enabled;
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Refresh(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new Type[] { typeof(RectTransform) } : new Type[0]);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy._active = source._active;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source._components)
            {
                if (component != source.transform)
                {
                    copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
                }
            }
            foreach (Transform child in source.transform._children)
            {
                Transform childCopy = CloneTree(child.gameObject, copies).transform;
                childCopy._parent = copy.transform;
                copy.transform._children.Add(childCopy);
            }
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                return copies.ContainsKey(obj) ? copies[obj] : obj;
            }
            IList list = value as IList;
            if (list == null)
            {
                return value;
            }
            IList copy = value is Array ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(value.GetType(), list);
            for (int i = 0; i < copy.Count; i++)
            {
                copy[i] = Remap(copy[i], copies);
            }
            return copy;
        }
    }
}
