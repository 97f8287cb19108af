// Stand-in for the Unity engine (UnityEngine): objects, components and behaviours.
// The scene is built in code by the host; coroutines and Invoke calls are kept on the behaviour for the player loop (PlayerLoop.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        public HideFlags hideFlags;
        internal bool destroyed;

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.transform.SetParent(null);
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : false;
        public override int GetHashCode() => base.GetHashCode();
    }

    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        static readonly List<GameObject> all = new List<GameObject>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent(typeof(Transform));
            all.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && components.Count > 0 && components[0].GetType() == typeof(Transform))
            {
                var rect = new RectTransform();
                rect.gameObject = this;
                components[0] = rect;
                return rect;
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            component.OnAdded();
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return null;
        }

        /// <summary>All live objects, in creation order (the host's scene).</summary>
        public static IReadOnlyList<GameObject> All => all;

        public static GameObject Find(string name)
        {
            foreach (GameObject go in all)
                if (!go.destroyed && go.name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public T GetComponent<T>() where T : class => gameObject?.GetComponent<T>();
        internal virtual void OnAdded() { }
    }

    public class Transform : Component
    {
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public void SetParent(Transform p) { parent = p; }
        public Vector3 InverseTransformVector(Vector3 v) => new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine: a stack of routines (a yielded IEnumerator runs nested) and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal Coroutine waitFor;
        internal Func<bool> waitUntil;
        internal bool done;
        internal int steppedFrame = -1;
        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        internal bool Ready => !done && Time.time >= resumeAt && (waitFor == null || waitFor.done) && (waitUntil == null || waitUntil());

        /// <summary>Runs the routine up to its next yield, as Unity does; an exception ends it and is logged.</summary>
        internal void Step()
        {
            steppedFrame = Time.frameCount;
            resumeAt = 0f;
            waitFor = null;
            waitUntil = null;
            try
            {
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    object yielded = top.Current;
                    if (yielded is IEnumerator nested) { stack.Push(nested); continue; }
                    if (yielded is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
                    else if (yielded is Coroutine other) waitFor = other;
                    else if (yielded is WWW www) waitUntil = () => www.isDone;
                    else if (yielded is UnityEngine.Networking.UnityWebRequestAsyncOperation op) waitUntil = () => op.isDone;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            done = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal bool awoken;
        internal bool started;

        internal sealed class InvokeEntry
        {
            public string method;
            public float at;
            public float repeat;
        }

        /// <summary>Starts the routine at once (it runs to its first yield now); the player loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new InvokeEntry { method = methodName, at = Time.time + time, repeat = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new InvokeEntry { method = methodName, at = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }

        public static void print(object message) => Debug.Log(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }
}
