// A plain stand-in for the Unity engine, not the engine: objects, components, input and the rest that
// src/ calls, with the members the host (the start and the tests) drives it by.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public override string ToString() => $"{name} ({GetType().FullName})";

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object o) => Engine.destroying.Add(o);

        /// <summary>Clones the object's GameObject with its components and children; references that
        /// pointed inside the original point at the clone's own parts.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var root = (GameObject)Clone(original is Component c ? c.gameObject : original as GameObject, map);
            foreach (var copy in map.Values)
            {
                for (var type = copy.GetType(); type != null; type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out var mapped))
                        {
                            field.SetValue(copy, mapped);
                        }
                    }
                }
                if (copy is GameObject go) go.components = go.components.Select(x => (Component)map[x]).ToList();
                if (copy is Transform t) t.children = t.children.Select(x => (Transform)map[x]).ToList();
            }
            root.transform.parent = null;
            // The rotation argument is ignored here, whereas Unity applies it to the clone.
            root.transform.position = position;
            Engine.objects.AddRange(Engine.Tree(root));
            return (T)map[original];
        }

        static Object Clone(GameObject original, Dictionary<Object, Object> map)
        {
            map[original] = (Object)original.MemberwiseClone();
            foreach (var c in original.components)
            {
                map[c] = (Object)c.MemberwiseClone();
                if (map[c] is MonoBehaviour m) m.started = false;
            }
            foreach (var child in original.transform.children) Clone(child.gameObject, map);
            return map[original];
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component, new()
        {
            // No message is sent on adding here. Unity calls Awake at once, while here Start waits
            // for the next Step.
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o && o.name == name);
        /// <summary>
        /// A tag not defined in the project gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o && o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        public Transform parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // The world position ignores rotation here, whereas Unity's includes it.
            get => parent ? parent.position + Vector3.Scale(localPosition, parent.lossyScale) : localPosition;
            set => localPosition = parent ? Vector3.Scale(value - parent.position, Inverse(parent.lossyScale)) : value;
        }

        public Vector3 lossyScale => parent ? Vector3.Scale(localScale, parent.lossyScale) : localScale;

        static Vector3 Inverse(Vector3 v) => new Vector3(1 / v.x, 1 / v.y, 1 / v.z);

        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield at once; the frame loop resumes it.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine { owner = this, routine = routine };
            if (r.Next()) Engine.routines.Add(r);
        }

        /// <summary>Calls a message method by name, public or private, as Unity does.</summary>
        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class Animator : Component
    {
        /// <summary>The state last played.</summary>
        public string state;
        public void Play(string stateName) => state = stateName;
    }

    public class AudioSource : Component
    {
        /// <summary>The clip's length in seconds, set by the scene.</summary>
        public float length = 0.5f;
        /// <summary>How often Play was called, for the host to read and reset.</summary>
        public int plays;
        internal float left;

        public bool isPlaying => left > 0;
        public void Play() { left = length; plays++; }
        public void Stop() => left = 0;
    }

    public class TrailRenderer : Component
    {
        public bool emitting;
    }

    /// <summary>Draws nothing outside an editor.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds every frame here, whereas Unity's varies with the real frame time.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
    }

    public enum KeyCode { Space, LeftShift, Mouse0 }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        /// <summary>
        /// An axis never set gives 0 here, unlike Unity, which throws for an axis missing from its
        /// input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);

        /// <summary>The host presses a key for the next frame only.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);
        /// <summary>The host holds an axis at a value until it sets it again.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        internal static void EndFrame() => pressed.Clear();
    }
}
