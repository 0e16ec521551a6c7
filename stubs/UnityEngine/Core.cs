// Plain stand-in for the Unity engine (not Unity itself): objects, components, their life cycle
// and the frame loop, with only the members that the game's scripts and Host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // A destroyed object counts as null
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";
        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // Takes effect at the end of the frame
        public static void Destroy(Object obj) { if (obj != null) Engine.pending.Add(obj); }
        public static void DontDestroyOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).kept = true;

        public static T[] FindObjectsOfType<T>() => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        // Copies the whole tree with its serialized fields; references inside the tree point at the copies
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(source, null, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            copy.active = source.active;
            copy.transform.SetParent(parent);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType()) { active = parent != null && source.active };
            copy.transform.SetParent(parent);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1)) map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform) Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly;
                    bool unsupported = f.FieldType.IsArray && f.FieldType.GetArrayRank() > 1 || typeof(IDictionary).IsAssignableFrom(f.FieldType);
                    if (serialized && !unsupported) f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (map.TryGetValue(value, out object copy)) return copy;
            switch (value)
            {
                case Object:
                    return value;
                case Array array:
                    Array newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
                // This stub copies a UnityEvent's listeners added with AddListener into the clone.
                // It also copies delegate fields along with the lambda objects they capture.
                // Unity's Instantiate serializes neither and keeps only an event's persistent
                // calls.
                case UnityEvent e:
                    UnityEvent newEvent = new UnityEvent();
                    foreach (UnityAction call in e.calls) newEvent.AddListener((UnityAction)Remap(call, map));
                    return newEvent;
                case Delegate d:
                    object target = Remap(d.Target, map);
                    return target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method);
            }
            // A lambda's captured objects
            if (!value.GetType().IsDefined(typeof(CompilerGeneratedAttribute))) return value;
            copy = map[value] = RuntimeHelpers.GetUninitializedObject(value.GetType());
            foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, Remap(f.GetValue(value), map));
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal bool active = true, kept;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            Engine.objects.Add(this);
            Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type t in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Wakes the objects that become active
        public void SetActive(bool value)
        {
            active = value;
            // Only Awake is sent here; this stub never sends OnEnable or OnDisable, which Unity
            // calls when an object's active state changes.
            if (activeInHierarchy) Engine.Awake(this);
        }

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Awake(this);
            return c;
        }

        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Active objects only, this one included
        public T GetComponentInChildren<T>()
        {
            if (!active) return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                if (found != null) break;
                found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// This matches the whole name only, whereas Unity's GameObject.Find also accepts a path
        /// with '/' separators.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SendMessage(string method)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) Engine.Send(b, method);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.GetComponentInParent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
    }

    public class Canvas : Component { }

    public class Sprite : Object { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal List<Transform> children = new List<Transform>();
        Transform _parent;

        public Transform parent { get => _parent; set => SetParent(value); }

        public void SetParent(Transform value)
        {
            // This keeps localPosition and localRotation, so the world pose changes. Unity's
            // SetParent and parent setter keep the world position and rotation by default.
            _parent?.children.Remove(this);
            _parent = value;
            value?.children.Add(this);
            if (gameObject.activeInHierarchy) Engine.Awake(gameObject);
        }

        // Composes the parents' positions and rotations
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// This searches direct children by exact name only, whereas Unity's Transform.Find also
        /// accepts a '/' path to deeper children.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    // The host's side of the engine: the frame loop and what Unity keeps inside
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> pending = new List<Object>();

        // One frame: Start for what has not started, then every Update, then the frame's Destroys
        public static void Frame()
        {
            Input.Next();
            foreach (MonoBehaviour b in Live()) if (!b.started && !b.destroyed && b.gameObject.activeInHierarchy) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in Live()) if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "Update");
            while (pending.Count > 0)
            {
                Object obj = pending[0];
                pending.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        // Ends every object, kept ones too
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) DestroyNow(g);
            pending.Clear();
            SceneManagement.SceneManager.scenes.Clear();
            Application.quitRequested = false;
        }

        static List<MonoBehaviour> Live() => objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static void Awake(GameObject g)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            }
            foreach (Transform child in g.transform) if (child.gameObject.active) Awake(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject g = obj as GameObject;
            foreach (Transform child in g?.transform.children.ToList() ?? new List<Transform>()) DestroyNow(child.gameObject);
            foreach (Component c in g?.components ?? new List<Component> { (Component)obj })
            {
                if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
                c.destroyed = true;
            }
            obj.destroyed = true;
            if (obj is Component component) component.gameObject.components.Remove(component);
            else
            {
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
        }

        // Calls a script's message, as Unity does, even where it is private in a base class
        internal static void Send(MonoBehaviour b, string method)
        {
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (m == null) continue;
                try { m.Invoke(b, null); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                return;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Input
    {
        static HashSet<string> down = new HashSet<string>(), next = new HashSet<string>();
        /// <summary>
        /// Here an unknown button name simply reads as not pressed; Unity throws an
        /// ArgumentException for a button that is not set up.
        /// </summary>
        public static bool GetButtonDown(string button) => down.Contains(button);

        // Host: the button is down in the next frame
        public static void Press(string button) => next.Add(button);
        internal static void Next() { down = next; next = new HashSet<string>(); }
    }

    public static class Application
    {
        public static bool quitRequested;
        /// <summary>
        /// This only sets a flag for the host to read, whereas Unity's Quit ends the running
        /// player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class Time
    {
        /// <summary>
        /// This is fixed at one sixtieth of a second, so every frame advances equally; Unity's
        /// deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
}
