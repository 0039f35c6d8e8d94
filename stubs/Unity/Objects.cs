// Stands in for Unity's object model: UnityEngine.Object (with Unity's "destroyed == null" comparison), GameObject,
// Component, Transform/RectTransform, Behaviour and MonoBehaviour. Plain C#; the player loop lives in StandIn/Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal int instanceId = --lastId;
        internal bool destroyed;
        string objName = "";
        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objName;
        internal virtual void SetName(string v) => objName = v ?? "";
        public int GetInstanceID() => instanceId;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => instanceId;
        public override string ToString() => Alive(this) ? $"{name} ({GetType().FullName})" : "null";
        internal Object ShallowClone() { var c = (Object)MemberwiseClone(); c.instanceId = --lastId; c.destroyed = false; return c; }

        public static void Destroy(Object obj) => Player.Destroy(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object Instantiate(Object original) => Serialization.Instantiate(original, null, null, null);
        public static Object Instantiate(Object original, Transform parent) => Serialization.Instantiate(original, parent, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serialization.Instantiate(original, null, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Serialization.Instantiate(original, parent, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        static IEnumerable<Object> Found(Type t, bool inactive)
        {
            foreach (var go in Player.LiveObjects())
            {
                if (go.fromFill || (!inactive && !go.activeInHierarchy)) continue;
                if (t.IsAssignableFrom(typeof(GameObject))) yield return go;
                foreach (var c in go.comps) if (t.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
        }
        public static T FindObjectOfType<T>() where T : Object => (T)Found(typeof(T), false).FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true, dontDestroy, isAsset, fromFill;
        internal int order;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            tr.go = this; comps.Add(tr);
            Player.Register(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool asAsset, bool rect)
        {
            this.name = name; isAsset = asAsset;
            tr = rect ? new RectTransform() : new Transform(); tr.go = this; comps.Add(tr);
            if (!asAsset) Player.Register(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// The layer is stored exactly as given here, whereas Unity accepts only layers 0 to 31 and
        /// logs an error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string becomes the tag here and null becomes Untagged, whereas Unity rejects a tag
        /// that is not defined in the project's tag list.
        /// </summary>
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
        public Scene scene => isAsset ? default : new Scene(dontDestroy ? "DontDestroyOnLoad" : Player.ActiveSceneName);
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !destroyed && !isAsset && selfActive && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool before = activeInHierarchy;
            selfActive = value;
            if (before != activeInHierarchy) Player.SyncActivity(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) UpgradeToRect();
                return tr;
            }
            var c = AttachNew(type);
            Player.Created(c);
            return c;
        }
        internal Component AttachNew(Type type)
        {
            // Only the first type named by each RequireComponent is added here, whereas Unity also
            // adds the second and third types that the attribute can name.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            c.Attached();
            return c;
        }
        internal void UpgradeToRect()
        {
            if (tr is RectTransform) return;
            var old = tr; var rt = new RectTransform { go = this, lp = old.lp, lr = old.lr, ls = old.ls, parentT = old.parentT };
            rt.children.AddRange(old.children);
            foreach (var ch in rt.children) ch.parentT = rt;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            comps[0] = rt; tr = rt; old.children.Clear();
        }

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.destroyed) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c; return null; }
        public T[] GetComponents<T>() => comps.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Walk(includeInactive).SelectMany(g => g.comps).Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk(includeInactive).SelectMany(g => g.comps).Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        /// <summary>This object and its descendants, depth first; inactive ones skipped unless asked for.</summary>
        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            // A prefab asset counts by its own active state: Unity's GetComponentsInChildren finds a prefab's components.
            if (!includeInactive && !(isAsset ? selfActive : activeInHierarchy)) yield break;
            yield return this;
            foreach (var ch in tr.children.ToArray()) foreach (var g in ch.go.Walk(includeInactive)) yield return g;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var path = name.TrimStart('/'); int i = path.IndexOf('/');
                string first = i < 0 ? path : path.Substring(0, i);
                foreach (var r in Player.LiveObjects())
                    if (r.tr.parentT == null && r.name == first && !r.fromFill)
                    {
                        var t = i < 0 ? r.tr : r.tr.Find(path.Substring(i + 1));
                        if (t != null && t.go.activeInHierarchy) return t.go;
                    }
                return null;
            }
            return Player.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g.fromFill);
        }
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // The mesh here is an empty Mesh that only carries the primitive's name, whereas Unity
            // supplies the built-in geometry of that shape.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            // Every shape but the cube gets a MeshCollider here, whereas Unity gives a sphere a
            // SphereCollider and a capsule or cylinder a CapsuleCollider, and keeps MeshCollider
            // for the plane and the quad.
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>(); else go.AddComponent<MeshCollider>();
            return go;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, enabledCalled, started;
        internal virtual void Attached() { }
        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string v) { if (go != null) go.name = v; else base.SetName(v); }
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>(false);
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled == value) return; isEnabled = value; Player.SyncEnabled(this); }
        }
        public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy && enabledCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);
        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Player.StopCoroutines(this, c => c == routine);
    }

    public class ScriptableObject : Object
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            for (var a = p; a != null; a = a.parentT) if (a == this) return;
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (p != null && p.go.isAsset != go.isAsset) Player.SetAsset(go, p.go.isAsset);
            if (worldPositionStays)
            {
                rotation = wr; position = wp;
                var ps = p == null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy) Player.SyncActivity(go);
        }
        static float Div(float a, float b) => MathF.Abs(b) < 1e-12f ? a : a / b;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position); var s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                t = part == ".." ? t.parentT : t.children.FirstOrDefault(c => c.go.name == part);
                if (t == null) return null;
            }
            return t;
        }
        IList<Transform> Siblings => parentT != null ? parentT.children : (IList<Transform>)Player.Roots().Select(g => g.tr).ToList();
        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here because the call returns at once, whereas
            // Unity reorders root objects within their scene.
            if (parentT == null) return;
            var l = parentT.children; l.Remove(this);
            l.Insert(Math.Clamp(index, 0, l.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>Around the pivot, which is the centre here.</summary>
        public Rect rect => new Rect(-0.5f * sizeDelta.x, -0.5f * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    /// <summary>What StartCoroutine returns; yielding it waits for that coroutine to finish.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldFrame;
        internal double resumeAt;
        internal bool done;
        internal List<Coroutine> waiters;
        internal Coroutine() { }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float prog;
        public bool isDone => done;
        public float progress => done ? 1f : prog;
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish() { done = true; prog = 1f; }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
