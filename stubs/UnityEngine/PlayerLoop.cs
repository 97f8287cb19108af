// Stand-in for the Unity engine's player loop (the native part of Unity that runs the scripts): each frame it sets Time,
// calls Awake/Start/Update on the behaviours of the active objects (found by name, public or private, as Unity does),
// resumes coroutines and Invoke/InvokeRepeating calls, then runs OnGUI once for each input event the host fed and once
// for a Repaint, recording what the Repaint draws. The host (stubs/UnityPlayer) builds the scene and calls RunFrame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Host
{
    /// <summary>A label drawn in a frame: its text and its place on the screen (pixels, top-left origin).</summary>
    public sealed class LabelRecord
    {
        public string Text;
        public Rect Place;
    }

    /// <summary>What one frame's Repaint drew.</summary>
    public sealed class FrameRecord
    {
        public int Frame;
        public readonly List<LabelRecord> Labels = new List<LabelRecord>();
        /// <summary>The texture of each image drawn, in drawing order.</summary>
        public readonly List<Texture> Textures = new List<Texture>();
        public int Images => Textures.Count;
    }

    public static class PlayerLoop
    {
        static readonly List<Event> events = new List<Event>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stack<Vector2> groups = new Stack<Vector2>();
        static FrameRecord recording;
        static float lastFrameTime = -1f;

        /// <summary>What the last frame's Repaint drew.</summary>
        public static FrameRecord LastFrame { get; private set; } = new FrameRecord();

        public static void RunFrame()
        {
            float now = Time.realtimeSinceStartup;
            if (lastFrameTime >= 0f) Time.deltaTime = now - lastFrameTime;
            lastFrameTime = now;
            Time.time = now;
            Time.frameCount++;

            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour b in behaviours)
                if (!b.awoken && Live(b)) { b.awoken = true; Send(b, "Awake"); }
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && b.enabled && Live(b)) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in behaviours)
                if (b.started && b.enabled && Live(b)) Send(b, "Update");
            foreach (MonoBehaviour b in behaviours)
                if (Live(b)) RunDelayed(b);

            Event[] fed = events.ToArray();
            events.Clear();
            foreach (Event e in fed) Gui(behaviours, e);
            recording = new FrameRecord { Frame = Time.frameCount };
            Gui(behaviours, new Event { type = EventType.Repaint, mousePosition = GuiMouse() });
            LastFrame = recording;
            recording = null;
            Event.current = null;
        }

        /// <summary>The finger goes down at (x, y), in screen pixels from the top-left corner.</summary>
        public static void MouseDown(float x, float y)
        {
            MoveMouse(x, y);
            events.Add(new Event { type = EventType.MouseDown, mousePosition = new Vector2(x, y) });
        }

        public static void MouseDrag(float x, float y)
        {
            MoveMouse(x, y);
            events.Add(new Event { type = EventType.MouseDrag, mousePosition = new Vector2(x, y) });
        }

        public static void MouseUp(float x, float y)
        {
            MoveMouse(x, y);
            events.Add(new Event { type = EventType.MouseUp, mousePosition = new Vector2(x, y) });
        }

        /// <summary>A key goes down; as in Unity, a key that types a character brings a second event with the character.</summary>
        public static void KeyDown(KeyCode key, char character)
        {
            events.Add(new Event { type = EventType.KeyDown, keyCode = key, mousePosition = GuiMouse() });
            if (key == KeyCode.Return && TouchScreenKeyboard.visible) TouchScreenKeyboard.current.done = true; // the keyboard's Done
            if (character != '\0') events.Add(new Event { type = EventType.KeyDown, keyCode = KeyCode.None, character = character, mousePosition = GuiMouse() });
        }

        public static void KeyUp(KeyCode key)
        {
            events.Add(new Event { type = EventType.KeyUp, keyCode = key, mousePosition = GuiMouse() });
        }

        /// <summary>Types text into the open on-screen keyboard; false when none is open.</summary>
        public static bool Type(string text)
        {
            if (!TouchScreenKeyboard.visible) return false;
            TouchScreenKeyboard.current.text += text;
            return true;
        }

        /// <summary>Presses the open on-screen keyboard's Done key (it closes); false when none is open.</summary>
        public static bool Done()
        {
            if (!TouchScreenKeyboard.visible) return false;
            TouchScreenKeyboard.current.done = true;
            TouchScreenKeyboard.current.active = false;
            return true;
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Behaviours()) Send(b, "OnApplicationPause", paused);
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours()) Send(b, "OnApplicationQuit");
        }

        internal static void RecordLabel(Rect position, string text)
        {
            if (recording == null) return;
            Vector2 group = groups.Count > 0 ? groups.Peek() : Vector2.zero;
            Matrix4x4 m = GUI.matrix;
            Vector3 p = m.MultiplyPoint3x4(new Vector3(position.x + group.x, position.y + group.y, 0f));
            recording.Labels.Add(new LabelRecord { Text = text, Place = new Rect(p.x, p.y, position.width * m.m00, position.height * m.m11) });
        }

        internal static void RecordImage(Texture texture)
        {
            if (recording != null) recording.Textures.Add(texture);
        }

        internal static void BeginGroup(Rect position)
        {
            Vector2 group = groups.Count > 0 ? groups.Peek() : Vector2.zero;
            groups.Push(new Vector2(group.x + position.x, group.y + position.y));
        }

        internal static void EndGroup()
        {
            if (groups.Count > 0) groups.Pop();
        }

        static void MoveMouse(float x, float y)
        {
            Input.mousePosition = new Vector3(x, Screen.height - y, 0f);
        }

        static Vector2 GuiMouse() => new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

        static bool Live(MonoBehaviour b) => !b.destroyed && b.gameObject != null && !b.gameObject.destroyed && b.gameObject.activeSelf;

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.All)
                if (!go.destroyed && go.activeSelf)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour b && !b.destroyed) list.Add(b);
            return list;
        }

        static void Gui(List<MonoBehaviour> behaviours, Event e)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.enabled || !Live(b)) continue;
                Event.current = e;
                GUI.matrix = Matrix4x4.identity;
                GUI.color = Color.white;
                groups.Clear();
                Send(b, "OnGUI");
            }
        }

        static void RunDelayed(MonoBehaviour b)
        {
            foreach (MonoBehaviour.InvokeEntry call in b.invokes.ToArray())
            {
                if (!b.invokes.Contains(call) || Time.time < call.at) continue;
                if (call.repeat < 0f) b.invokes.Remove(call);
                else
                {
                    call.at += call.repeat;
                    if (call.at <= Time.time) call.at = Time.time + call.repeat;
                }
                if (!Send(b, call.method)) Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + call.method + " couldn't be called.");
            }
            foreach (Coroutine c in b.coroutines.ToArray())
                if (c.Ready && c.steppedFrame != Time.frameCount) c.Step();
            b.coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Calls the behaviour's method of that name (any access, declared on its class or a base), as Unity sends messages.</summary>
        static bool Send(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo method = Find(b.GetType(), name, args.Length);
            if (method == null) return false;
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }

        static MethodInfo Find(Type type, string name, int arity)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == arity) { found = m; break; }
            methods[(type, name)] = found;
            return found;
        }
    }
}
