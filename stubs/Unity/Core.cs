// Stands in for Unity's core services: Debug, Time, Application, PlayerPrefs, Input, Cursor, LayerMask, QualitySettings,
// the attributes src/ uses, SceneManagement, Profiling and Android permissions.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>Each call prints one console line ("[Log] ...", "[Warning] ...", "[Error] ...") and raises Player.Logged.</summary>
    public static class Debug
    {
        static string S(object m) => m?.ToString() ?? "Null";
        public static void Log(object message) => Player.Log(LogType.Log, S(message));
        public static void LogWarning(object message) => Player.Log(LogType.Warning, S(message));
        public static void LogError(object message) => Player.Log(LogType.Error, S(message));
    }

    /// <summary>Simulated time: every frame lasts Player.FrameTime.</summary>
    public static class Time
    {
        public static float time => (float)Player.Now;
        public static float deltaTime => Player.FrameCount == 0 ? 0f : Player.FrameTime;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Player.PersistentDataPath); return Player.PersistentDataPath.Replace('\\', '/'); } }
        public static RuntimePlatform platform => Player.Platform;
        /// <summary>
        /// The reachability is fixed at the local-network value, whereas Unity reports the device's
        /// actual connection, including NotReachable when it is offline.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// The URL is only logged. Unity hands it to the system, which opens it in a browser or
        /// other handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        /// <summary>
        /// Quit only logs and sets Player.QuitRequested for the host to read. Unity shuts down the
        /// running player, and the call is ignored in the editor.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Player.QuitRequested = true; }
    }

    /// <summary>Kept in a JSON file (playerprefs.json) under persistentDataPath, written at every change.</summary>
    public static class PlayerPrefs
    {
        sealed class Store { public Dictionary<string, int> ints = new(); public Dictionary<string, float> floats = new(); public Dictionary<string, string> strings = new(); }
        static Store store; static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Store S
        {
            get
            {
                if (store == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    store = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(loadedFrom)) ?? new Store() : new Store();
                }
                return store;
            }
        }
        static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value ?? ""; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented));
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input as the host feeds it through Player (keys, mouse buttons, axes, touches).</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new(), up = new();
        internal static readonly bool[] mouseDown = new bool[7];
        internal static readonly Dictionary<string, float> axes = new();
        internal static Vector3 mouse;
        static readonly List<Touch> fingers = new();
        static readonly List<(GameObject go, string msg)> mouseMessages = new();
        static GameObject pressed;

        internal static void Press(int b, bool isDown)
        {
            if (isDown) mouseDown[b] = true;
            if (b != 0) return;
            var target = Player.PointedAt;
            if (isDown)
            {
                pressed = target != null && target.GetComponent<Collider>() != null ? target : null;
                if (pressed != null) mouseMessages.Add((pressed, "OnMouseDown"));
            }
            else if (pressed != null)
            {
                mouseMessages.Add((pressed, "OnMouseUp"));
                if (pressed == target) mouseMessages.Add((pressed, "OnMouseUpAsButton"));
                pressed = null;
            }
        }
        internal static void DispatchMouse()
        {
            var l = mouseMessages.ToArray(); mouseMessages.Clear();
            foreach (var (go, msg) in l) if (go != null && go.activeInHierarchy) Player.SendMessage(go, msg);
        }
        internal static void SetTouches(Vector2[] positions)
        {
            if (positions.Length == 0) { for (int i = 0; i < fingers.Count; i++) fingers[i] = With(fingers[i], TouchPhase.Ended, fingers[i].position); return; }
            for (int i = 0; i < positions.Length; i++)
            {
                if (i < fingers.Count && fingers[i].phase != TouchPhase.Ended) fingers[i] = With(fingers[i], TouchPhase.Moved, positions[i]);
                else { var t = new Touch { fingerId = i, position = positions[i], phase = TouchPhase.Began }; if (i < fingers.Count) fingers[i] = t; else fingers.Add(t); }
            }
            if (fingers.Count > positions.Length) fingers.RemoveRange(positions.Length, fingers.Count - positions.Length);
            mouse = positions[0];
        }
        static Touch With(Touch t, TouchPhase p, Vector2 pos) { t.position = pos; t.phase = p; return t; }
        internal static void Reset()
        {
            down.Clear(); up.Clear(); axes.Clear(); fingers.Clear(); mouseMessages.Clear(); pressed = null; mouse = Vector3.zero;
            InputSystem.InputAction.Reset();
            Array.Clear(mouseDown, 0, mouseDown.Length);
        }
        internal static void EndFrame()
        {
            down.Clear(); up.Clear(); axes.Clear();
            Array.Clear(mouseDown, 0, mouseDown.Length);
            fingers.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < fingers.Count; i++) { var t = fingers[i]; t.phase = TouchPhase.Moved; fingers[i] = t; }
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        /// <summary>
        /// An axis name that was not fed this frame reads as 0, even one that no project defines.
        /// Unity throws an ArgumentException for an axis that is not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static Vector3 mousePosition => mouse;
        public static int touchCount => fingers.Count;
        public static Touch GetTouch(int index) => fingers[index];
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42,
        Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        /// <summary>
        /// Setting visible or lockState only stores the value here. Unity hides, locks or confines
        /// the real system cursor.
        /// </summary>
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress, Social, Search }
    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
        /// <summary>
        /// Open ignores the text and keyboard type and returns an empty object. Unity shows the
        /// on-screen keyboard, and its instance reports the typed text and status.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default) => new TouchScreenKeyboard();
    }

    /// <summary>Layer names: Unity's built-in ones; the host adds the project's (LayerMask.SetLayerName(8, "Store")).</summary>
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] layers = new string[32];
        static LayerMask() { layers[0] = "Default"; layers[1] = "TransparentFX"; layers[2] = "Ignore Raycast"; layers[4] = "Water"; layers[5] = "UI"; }
        /// <summary>Stand-in only: the host names the project's layers (Unity reads them from the project's tag manager).</summary>
        public static void SetLayerName(int layer, string name) => layers[layer] = name;
        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }

    /// <summary>Quality levels: the host sets names (Unity reads them from the project); each level has its own URP asset.</summary>
    public static class QualitySettings
    {
        static string[] levelNames = { "Low", "Medium", "High" };
        static readonly Dictionary<int, Rendering.RenderPipelineAsset> pipelines = new();
        static int level;
        public static string[] names { get => (string[])levelNames.Clone(); set { levelNames = value; level = Math.Min(level, value.Length - 1); } }
        public static void SetQualityLevel(int index) { if (index >= 0 && index < levelNames.Length) level = index; }
        public static int GetQualityLevel() => level;
        public static Rendering.RenderPipelineAsset renderPipeline
        {
            get { if (!pipelines.TryGetValue(level, out var p)) pipelines[level] = p = new Rendering.Universal.UniversalRenderPipelineAsset { name = levelNames[level] }; return p; }
            set => pipelines[level] = value;
        }
    }

    // ---------- attributes src/ uses (SerializeField and RequireComponent are honoured) ----------
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name => sceneName ?? "";
        public bool IsValid() => sceneName != null;
        public override string ToString() => name;
    }
    /// <summary>Scene loads go to the host's builder (Player.SceneBuilder): LoadScene at the end of the frame; LoadSceneAsync
    /// reaches progress 0.9 and loads once allowSceneActivation is true.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Player.ActiveSceneName);
        public static void LoadScene(string sceneName) => Player.QueueScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Player.sceneOps.Add((op, sceneName));
            return op;
        }
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>Memory figures from the .NET runtime.</summary>
    public static class Profiler
    {
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static long GetTotalReservedMemoryLong() => GC.GetGCMemoryInfo().HeapSizeBytes + GC.GetTotalMemory(false);
        public static long GetTotalUnusedReservedMemoryLong() => Math.Max(0, GC.GetGCMemoryInfo().HeapSizeBytes - GC.GetTotalMemory(false));
    }
}

namespace UnityEngine.Android
{
    /// <summary>Every permission counts as granted; a request is logged.</summary>
    public struct Permission
    {
        public static bool HasUserAuthorizedPermission(string permission) => true;
        public static void RequestUserPermission(string permission) => Debug.Log("RequestUserPermission: " + permission);
    }
}
