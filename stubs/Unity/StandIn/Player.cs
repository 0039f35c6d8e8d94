// Stands in for the Unity player itself: the host-facing API (options, scene builds, frames, input, lookups)
// and the player loop that runs the life cycle messages and coroutines. Not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    /// <summary>Something that must finish before the next frame (a web request in flight).</summary>
    internal interface IInFlight { void Complete(); }

    public static class Player
    {
        // ---------- options ----------
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn");
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static float FrameTime { get; set; } = 0.02f;
        public static Action<string> SceneBuilder { get; set; }
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static event Action<LogType, string> Logged;
        public static string ActiveSceneName { get; private set; } = "";

        // ---------- state ----------
        internal static double Now;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static List<Component> pending = new List<Component>(), suspended = new List<Component>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly HashSet<Object> dying = new HashSet<Object>();
        internal static readonly List<IInFlight> inFlight = new List<IInFlight>();
        internal static readonly List<(AsyncOperation op, string scene)> sceneOps = new List<(AsyncOperation, string)>();
        static bool building, inFrame;
        static int suspendDepth, lastOrder, dead;
        static string queuedScene;

        // ---------- logging ----------
        internal static void Log(LogType type, string message)
        {
            string prefix = type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ";
            Console.Out.WriteLine(prefix + (message ?? "Null").Replace("\r", "").Replace("\n", "\\n"));
            Logged?.Invoke(type, message);
        }
        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            var frame = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Log(LogType.Exception, $"{e.GetType().Name}: {e.Message}" + (frame != null ? $" ({frame})" : ""));
        }

        // ---------- objects ----------
        internal static void Register(GameObject g) { g.order = ++lastOrder; objects.Add(g); }
        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < objects.Count; i++) { var g = objects[i]; if (!g.destroyed && !g.isAsset) yield return g; }
        }
        internal static IEnumerable<GameObject> Roots() => LiveObjects().Where(g => g.tr.parentT == null);
        /// <summary>Every live object of the scene (active or not), in creation order.</summary>
        public static IEnumerable<GameObject> AllObjects() => LiveObjects().ToList();
        /// <summary>By path from a root ("Canvas/Frame/Btn"), or by name anywhere; inactive included; null if none.</summary>
        public static GameObject Find(string nameOrPath)
        {
            if (string.IsNullOrEmpty(nameOrPath)) return null;
            var parts = nameOrPath.Split(new[] { '/' }, 2);
            if (parts.Length == 2)
            {
                foreach (var g in Roots().Concat(LiveObjects()))
                    if (g.name == parts[0]) { var t = g.tr.Find(parts[1]); if (t != null) return t.go; }
                return null;
            }
            return LiveObjects().FirstOrDefault(g => g.name == nameOrPath);
        }
        /// <summary>Makes go and its hierarchy a prefab asset (as if it were in the project, not the scene): never woken,
        /// found or updated, kept across scene loads; Instantiate makes normal scene copies of it.</summary>
        public static GameObject Prefab(GameObject go) { SetAsset(go, true); return go; }
        internal static void SetAsset(GameObject go, bool asset)
        {
            foreach (var g in go.Walk(true).ToList()) { if (!asset && g.order == 0) Register(g); g.isAsset = asset; }
            if (!asset && !building) SyncActivity(go);
        }

        /// <summary>A field the scene leaves None in the inspector: the end-of-build fill gives it no fresh object.</summary>
        public static void LeaveEmpty(Component c, string field) => Serialization.leftEmpty.Add((c, field));

        /// <summary>Wires a listener the way a scene does (Instantiate keeps it, its target remapped into the copy).</summary>
        public static void AddPersistentListener(Events.UnityEventBase unityEvent, Object target, string methodName, object argument = null) => unityEvent.AddPersistent(target, methodName, argument);

        /// <summary>Stand-in only (for tests): destroys every object, DontDestroyOnLoad ones included, and starts the clock,
        /// frame count, input, pending loads and requests afresh. Options and SceneBuilder are kept.</summary>
        public static void Reset()
        {
            foreach (var r in Roots().ToList()) DestroyNow(r);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pending.Clear(); suspended.Clear(); toDestroy.Clear();
            inFlight.Clear(); sceneOps.Clear(); AssetBundle.UnloadAll();
            queuedScene = null; Now = 0; FrameCount = 0; QuitRequested = false; ActiveSceneName = ""; PointedAt = null; dead = 0;
            Input.Reset();
        }

        // ---------- scenes ----------
        /// <summary>Loads a scene now: old scene objects are destroyed, then SceneBuilder builds the new one.</summary>
        public static void LoadScene(string name)
        {
            foreach (var r in Roots().ToList()) if (!r.dontDestroy) DestroyNow(r);
            Compact();
            ActiveSceneName = name;
            building = true;
            try { SceneBuilder?.Invoke(name); }
            finally { CloseBuild(); }
        }
        static void CloseBuild()
        {
            building = false;
            var list = pending; pending = new List<Component>();
            foreach (var c in list) if (Object.Alive(c)) Serialization.Fill(c);
            foreach (var c in list) Wake(c);
        }
        internal static void QueueScene(string name) => queuedScene = name;

        // ---------- life cycle ----------
        internal static void Created(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c.go.isAsset) return;
            if (building) pending.Add(c);
            else if (suspendDepth > 0) suspended.Add(c);
            else { Serialization.Fill(c, runtime: true); Wake(c); }
        }
        /// <summary>Components created inside are woken only at the end (used by Instantiate).</summary>
        internal static void Suspended(Action make)
        {
            suspendDepth++;
            try { make(); } finally { suspendDepth--; }
            if (suspendDepth > 0 || building) { if (building) { pending.AddRange(suspended); suspended.Clear(); } return; }
            var list = suspended; suspended = new List<Component>();
            foreach (var c in list) Wake(c);
        }
        static void Wake(Component c)
        {
            if (c.awoken || !Object.Alive(c) || !c.go.activeInHierarchy) return;
            c.awoken = true;
            Call(c, "Awake");
            if (c is Behaviour b && b.isEnabled && !c.enabledCalled && Object.Alive(c) && c.go.activeInHierarchy) { c.enabledCalled = true; Call(c, "OnEnable"); }
        }
        internal static void SyncActivity(GameObject g)
        {
            if (building || g.destroyed || g.isAsset) return;
            bool act = g.activeInHierarchy;
            foreach (var c in g.comps.ToArray())
            {
                if (c.destroyed) continue;
                if (act)
                {
                    if (!c.awoken) Wake(c);
                    else if (c is Behaviour b && b.isEnabled && !c.enabledCalled) { c.enabledCalled = true; Call(c, "OnEnable"); }
                }
                else
                {
                    if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
                    if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
                }
            }
            foreach (var ch in g.tr.children.ToArray()) if (ch.go.selfActive) SyncActivity(ch.go);
        }
        internal static void SyncEnabled(Behaviour b)
        {
            if (building || !b.awoken || !Object.Alive(b) || !b.go.activeInHierarchy) return;
            if (b.isEnabled && !b.enabledCalled) { b.enabledCalled = true; Call(b, "OnEnable"); }
            else if (!b.isEnabled && b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
        }

        // ---------- destroy ----------
        internal static void Destroy(Object obj)
        {
            if (Object.Alive(obj)) toDestroy.Add(obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj) || !dying.Add(obj)) return;
            try
            {
                switch (obj)
                {
                    case GameObject g:
                        DestroyTree(g);
                        // by reference: Unity's Equals makes all destroyed objects equal
                        if (g.tr.parentT != null && !g.tr.parentT.destroyed) g.tr.parentT.children.RemoveAll(t => ReferenceEquals(t, g.tr));
                        break;
                    case Transform _:
                        Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                        break;
                    case Component c:
                        DestroyComponent(c); c.go.comps.RemoveAll(x => ReferenceEquals(x, c)); break;
                    default:
                        if (obj is AssetBundle ab) ab.Unload(false);
                        obj.destroyed = true; break;
                }
            }
            finally { dying.Remove(obj); }
        }
        static void DestroyTree(GameObject g)
        {
            foreach (var ch in g.tr.children.ToArray()) if (!ch.go.destroyed) DestroyTree(ch.go);
            foreach (var c in g.comps.ToArray()) DestroyComponent(c);
            g.destroyed = true; dead++;
        }
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
            if (c is MonoBehaviour mb) StopCoroutines(mb, _ => true);
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true; dead++;
        }
        static void ProcessDestroys()
        {
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray(); toDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }
        static void Compact()
        {
            if (dead == 0) return;
            objects.RemoveAll(g => g.destroyed); behaviours.RemoveAll(b => b.destroyed); dead = 0;
        }

        // ---------- messages ----------
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            return methods[key] = m;
        }
        internal static object Call(Component c, string name, params object[] args)
        {
            var m = FindMethod(c.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(c, args); }
            catch (Exception e) { LogException(e); return null; }
        }
        /// <summary>Calls the named Unity message on every component of go (private and base-class methods included).</summary>
        public static void SendMessage(GameObject go, string message, params object[] args)
        {
            if (!Object.Alive(go)) return;
            foreach (var c in go.comps.ToArray())
                if (!c.destroyed)
                {
                    if (FindMethod(c.GetType(), message, args.Length) != null) Call(c, message, args);
                    else if (args.Length > 0 && FindMethod(c.GetType(), message, 0) != null) Call(c, message);
                }
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Object.Alive(owner) || !owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner?.go?.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        if (co.done) return;
                        co.stack.Pop();
                        if (co.stack.Count == 0) { Finish(co); return; }
                        continue;
                    }
                    if (co.done) return;
                    var y = top.Current;
                    co.waitingOn = y; co.yieldFrame = FrameCount;
                    switch (y)
                    {
                        case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; return;
                        case IEnumerator e: co.stack.Push(e); continue;
                        case Coroutine c: if (c.done) continue; (c.waiters ??= new List<Coroutine>()).Add(co); return;
                        case WaitForSeconds w: co.resumeAt = Now + w.seconds; return;
                        default: return;
                    }
                }
                catch (Exception e) { LogException(e); co.done = true; return; }
            }
        }
        static void Finish(Coroutine co)
        {
            co.done = true;
            if (co.waiters == null) return;
            foreach (var w in co.waiters) if (!w.done && ReferenceEquals(w.waitingOn, co)) Step(w);
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines) if (!co.done && co.owner == (object)owner && which(co)) co.done = true;
        }
        static void Resume(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                var w = co.waitingOn;
                if (endOfFrame) { if (w is WaitForEndOfFrame) Step(co); continue; }
                if (co.yieldFrame >= FrameCount) continue;
                bool ready;
                try
                {
                    ready = w switch
                    {
                        WaitForEndOfFrame _ => false,
                        Coroutine _ => false,
                        WaitForSeconds _ => Now >= co.resumeAt - 1e-4,
                        CustomYieldInstruction cy => !cy.keepWaiting,
                        AsyncOperation op => op.isDone,
                        _ => true,
                    };
                }
                catch (Exception e) { LogException(e); co.done = true; continue; }
                if (ready) Step(co);
            }
        }

        // ---------- frames ----------
        /// <summary>One frame: web requests in flight finish, time advances, Start, Update, coroutines, LateUpdate,
        /// end-of-frame coroutines, destroys, queued scene load, per-frame input cleared.</summary>
        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("Player.Frame() called inside a frame");
            while (inFlight.Count > 0) { var l = inFlight.ToArray(); inFlight.Clear(); foreach (var r in l) r.Complete(); }
            // Time here moves by the fixed FrameTime each frame, so by default every frame lasts
            // exactly 0.02 seconds, whereas Unity advances by the real time that has passed.
            FrameCount++; Now += FrameTime;
            inFrame = true;
            try
            {
                // The loop has no physics step, because FixedUpdate is never called here, unlike
                // Unity, which runs it before Update.
                foreach (var mb in behaviours.ToArray())
                    if (!mb.destroyed && mb.awoken && mb.enabledCalled && !mb.started)
                    {
                        mb.started = true;
                        if (Call(mb, "Start") is IEnumerator e && Object.Alive(mb) && mb.go.activeInHierarchy) StartCoroutine(mb, e);
                    }
                Input.DispatchMouse();
                foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.started && mb.enabledCalled) Call(mb, "Update");
                Resume(false);
                foreach (var mb in behaviours.ToArray()) if (!mb.destroyed && mb.started && mb.enabledCalled) Call(mb, "LateUpdate");
                Resume(true);
                ProcessDestroys();
            }
            finally { inFrame = false; }
            coroutines.RemoveAll(c => c.done);
            Compact();
            foreach (var (op, scene) in sceneOps.ToArray())
            {
                op.prog = 0.9f;
                // An async scene load finishes in the first frame that allows activation, with
                // progress going from 0.9 straight to 1, whereas Unity spreads the loading over as
                // many frames as it needs.
                if (op.allowSceneActivation) { sceneOps.Remove((op, scene)); LoadScene(scene); op.Finish(); }
            }
            if (queuedScene != null) { var s = queuedScene; queuedScene = null; LoadScene(s); }
            Input.EndFrame();
        }
        public static void RunSeconds(float s)
        {
            int n = (int)Math.Ceiling(s / FrameTime - 1e-4);
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }
        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            double end = Now + maxSeconds;
            while (true)
            {
                if (cond()) return true;
                if (Now >= end - 1e-6 || QuitRequested) return false;
                Frame();
            }
        }

        // ---------- input fed by the host ----------
        /// <summary>What raycasts hit; null = nothing.</summary>
        public static GameObject PointedAt { get; set; }
        public static void KeyDown(KeyCode key) { Input.down.Add(key); InputSystem.InputAction.Key(key, true); }
        public static void KeyUp(KeyCode key) { Input.up.Add(key); InputSystem.InputAction.Key(key, false); }
        public static void MouseDown(int button) => Input.Press(button, true);
        public static void MouseUp(int button) => Input.Press(button, false);
        public static void SetAxis(string name, float value) => Input.axes[name] = value;
        public static void SetTouches(params Vector2[] positions) => Input.SetTouches(positions);
    }
}
