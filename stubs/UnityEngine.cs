// Stand-in for the Unity engine (UnityEngine, UnityEngine.Events, UnityEngine.UI): scene objects, components,
// coroutines and a frame loop that the host drives (Engine). Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>Copies original, with its children and their components, under parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // The copy keeps the original's name, and its cloned components get no Awake, unlike
            // Unity, which appends "(Clone)" and sends Awake.
            var copy = new GameObject(original.name);
            copy.transform.SetParent(parent);
            copy.SetActive(original.activeSelf);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components.Skip(1))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (var child in original.transform.children.ToList())
                Instantiate(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>Destroys the object and its children; their behaviours get OnDestroy.</summary>
        public static void Destroy(GameObject obj)
        {
            // Destruction happens at once here; Unity's Destroy waits until the end of the frame.
            if (!obj)
                return;
            foreach (var child in obj.transform.children.ToList())
                Destroy(child.gameObject);
            foreach (var component in obj.components)
            {
                Engine.Send(component, "OnDestroy");
                component.destroyed = true;
            }
            obj.destroyed = true;
            obj.transform.SetParent(null);
            GameObject.all.Remove(obj);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            GameObject.all.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            all.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Adds the component and sends it Awake.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            // Awake is sent even on an inactive object, whereas Unity holds it back until the
            // object becomes active; no OnEnable is ever sent.
            Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>This object's and its descendants' components, depth first; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        IEnumerable<GameObject> Hierarchy() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Hierarchy()));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public void SetParent(Transform parent)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing enabled sends no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine up to its first yield now, and on from there in the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(routine);
        public void StopCoroutine(Coroutine routine) => routine.Stop();
    }

    public class BoxCollider : Behaviour
    {
        public Vector3 size = new Vector3(1, 1, 1);
        public Vector3 center;
    }

    public class MeshRenderer : Component { }
    public class Material : Object { }
    public class ScriptableObject : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only prints the clip name; unlike Unity, nothing is played.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("audio: " + clip.name);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    /// <summary>A routine resumed each frame once what it yielded (a WaitUntil, or null) lets it.</summary>
    public sealed class Coroutine
    {
        readonly IEnumerator routine;
        bool done;

        Coroutine(IEnumerator routine) => this.routine = routine;

        internal static Coroutine Start(IEnumerator routine)
        {
            // The coroutine belongs to no behaviour, so destroying or deactivating the object that
            // started it does not stop it, as it would in Unity.
            var coroutine = new Coroutine(routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        internal void Stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }

        internal void Resume()
        {
            if (done)
                return;
            try
            {
                if (!(routine.Current is WaitUntil wait && !wait.predicate()) && !routine.MoveNext())
                    Stop();
            }
            catch
            {
                Stop();
                throw;
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Game time advances a fixed 1/50 s per frame, not with real time as in Unity.
        /// </summary>
        public static float time => (float)((double)Engine.frame / Engine.FramesPerSecond);
    }

    /// <summary>The frame loop that the host drives: a frame advances game time, calls Start once, then Update, on the
    /// enabled behaviours of active objects, and resumes the coroutines.</summary>
    public static class Engine
    {
        public const int FramesPerSecond = 50;
        internal static long frame;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Run(float seconds)
        {
            for (long end = frame + (long)Math.Round(seconds * FramesPerSecond); frame < end;)
                Step();
        }

        public static void Step()
        {
            frame++;
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>(false).Where(b => b.enabled).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours)
                Send(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
                coroutine.Resume();
        }

        /// <summary>Unloads the scene: every object is destroyed and the running coroutines end.</summary>
        public static void Unload()
        {
            foreach (var obj in GameObject.all.ToList())
                Object.Destroy(obj);
            coroutines.Clear();
        }

        internal static void Send(Component target, string message)
        {
            if (target is not MonoBehaviour)
                return;
            var key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != null; type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[key] = method;
            }
            // Exceptions from a message reach the caller and cut the rest of that frame short,
            // whereas Unity logs them and carries on with the other scripts.
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public sealed class SerializeField : Attribute { }

    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored: AddComponent does not add the required component, as Unity does.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.RemoveAll(call.Equals);

        /// <summary>Calls the listeners there when it starts, so that a listener may remove itself.</summary>
        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(0, 0, 0);
    }

    public class Image : Behaviour { }
}
