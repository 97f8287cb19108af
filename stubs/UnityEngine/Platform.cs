// Stand-in for the Unity engine (UnityEngine): time, screen, input, device, application, storage, resources, logging, audio and Android calls.
// Device calls are plain; the host sets the screen size and feeds input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float deltaTime = 1f / 30f;
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        /// <summary>The clock at the start of the frame; the player loop sets it with deltaTime and frameCount.</summary>
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 480;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
    }

    /// <summary>The device has no location service: it is never enabled by the user.</summary>
    public class LocationService
    {
        public bool isEnabledByUser => false;
        public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData => default;
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { status = LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public static class Input
    {
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static DeviceOrientation deviceOrientation = DeviceOrientation.Unknown;
        public static readonly LocationService location = new LocationService();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4 }

    /// <summary>The on-screen keyboard: opening it makes it the active one; the host types into it.</summary>
    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard current;
        public static bool hideInput;
        public static bool visible => current != null && current.active;
        public static Rect area => visible ? new Rect(0f, Screen.height / 2f, Screen.width, Screen.height / 2f) : new Rect(0f, 0f, 0f, 0f);

        public string text;
        public bool active;
        public bool done;
        public readonly TouchScreenKeyboardType type;

        TouchScreenKeyboard(string text, TouchScreenKeyboardType type) { this.text = text; this.type = type; active = true; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            current = new TouchScreenKeyboard(text ?? "", keyboardType);
            return current;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string identifier = "com.example.program";
        public static string version = "1.0";
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "program-data");
        public static readonly List<string> openedUrls = new List<string>();
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = "0123456789abcdef";
        public static string deviceModel = "Stand-in device";
        public static string operatingSystem = Environment.OSVersion.ToString();
        public static int systemMemorySize = 2048;
    }

    /// <summary>Player preferences kept in a file under the persistent data path.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Resources: art is missing, so every texture is a blank placeholder; bytes come from a folder the host names.</summary>
    public static class Resources
    {
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(AudioClip)) return new AudioClip { name = path };
            string file = FindFile(path);
            if (file != null && (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)))
                return new TextAsset(File.ReadAllBytes(file)) { name = path };
            if (systemTypeInstance == typeof(TextAsset))
                return IsImage(path) ? new TextAsset(BlankPng) { name = path } : path.Contains("emoticon/") ? new TextAsset(BlankGif) { name = path } : null;
            foreach (var (art, width, height) in CutArt)
                if (path.Contains(art)) return new Texture2D(width, height) { name = path };
            return new Texture2D(Placeholder, Placeholder) { name = path };
        }

        /// <summary>The size of the blank placeholder that stands for missing art.</summary>
        public const int Placeholder = 48;

        /// <summary>Art the screens cut into more pieces than the placeholder holds, with its size: LoadingScreen cuts
        /// loading/bar_0 and bar_1 into three 24x32 pieces.</summary>
        static readonly (string Art, int Width, int Height)[] CutArt = { ("loading/bar_", 72, 32) };

        /// <summary>A blank 48x48 PNG: the placeholder for art stored as bytes.</summary>
        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAADAAAAAwCAYAAABXAvmHAAAAH0lEQVR42u3BAQEAAACCIP+vbkhAAQAAAAAAAAAALwYkMAABdG+8JQAAAABJRU5ErkJggg==");

        /// <summary>A blank 16x16 GIF: the placeholder for the emoticons, GIF animations kept as bytes without an extension
        /// (emoticon/face_1).</summary>
        static readonly byte[] BlankGif = Convert.FromBase64String("R0lGODlhEAAQAIAAAAAAAP///ywAAAAAEAAQAAACkQQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgQIECBAgAABAgUAOw==");

        static bool IsImage(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            return ext == ".png" || ext == ".jpg" || ext == ".gif";
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static string FindFile(string path)
        {
            string baseName = Path.Combine(folder, path);
            if (File.Exists(baseName)) return baseName;
            foreach (string ext in new[] { ".bytes", ".txt", ".png" })
                if (File.Exists(baseName + ext)) return baseName + ext;
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    /// <summary>A clip: its samples are kept (channels interleaved), nothing is played.</summary>
    public class AudioClip : Object
    {
        public int samples, channels, frequency;
        public float[] data = new float[0];

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    /// <summary>Sound is not played: the source only keeps its state.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>Android's Java bridge: there is no Java here, every call answers the type's default, but for the
    /// Unity player's view the game asks for the part of the window the on-screen keyboard leaves visible (UnityPlayer.currentActivity.mUnityPlayer.getView().getWindowVisibleDisplayFrame(Rect)).</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        int height; // an android.graphics.Rect's height

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T Get<T>(string fieldName) => fieldName == "mUnityPlayer" ? Java<T>("com.unity3d.player.UnityPlayer") : default;
        public T Call<T>(string methodName, params object[] args) =>
            methodName == "getView" ? Java<T>("android.view.View") : methodName == "height" && className == "android.graphics.Rect" ? (T)(object)height : default;
        public void Call(string methodName, params object[] args)
        {
            if (methodName == "getWindowVisibleDisplayFrame" && args[0] is AndroidJavaObject rect)
                rect.height = Screen.height - (int)TouchScreenKeyboard.area.height;
        }
        public T GetStatic<T>(string fieldName) => fieldName == "currentActivity" ? Java<T>("android.app.Activity") : default;
        static T Java<T>(string className) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className) : default;
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
