// Stands in for Unity's serializer: which fields Unity serializes, Instantiate's hierarchy copy, the default
// values a scene or AddComponent gives serialized fields, and JsonUtility (handed to Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.StandIn;

namespace UnityEngine.StandIn
{
    internal static class Serialization
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        internal static bool IsEngine(Type t) => t.Assembly == engine;
        static bool IsBcl(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");
        static readonly HashSet<Type> stops = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(ValueType) };
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, FieldInfo[]> userCache = new Dictionary<Type, FieldInfo[]>(), engineCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Collect(Type type, Func<FieldInfo, bool> keep)
        {
            var levels = new List<FieldInfo[]>();
            for (var t = type; t != null && !stops.Contains(t); t = t.BaseType) levels.Insert(0, t.GetFields(Declared).Where(keep).ToArray());
            return levels.SelectMany(x => x).ToArray();
        }
        /// <summary>The fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.</summary>
        internal static FieldInfo[] Fields(Type t)
        {
            lock (userCache)
            {
                if (!userCache.TryGetValue(t, out var f))
                    userCache[t] = f = Collect(t, x => !x.IsInitOnly && !x.IsLiteral && !x.IsDefined(typeof(NonSerializedAttribute), false)
                        && (x.IsPublic || x.IsDefined(typeof(SerializeField), true)) && Serializable(x.FieldType));
                return f;
            }
        }
        /// <summary>The stand-in's own components copy all their state except [NonSerialized] fields.</summary>
        static FieldInfo[] EngineFields(Type t)
        {
            if (!engineCache.TryGetValue(t, out var f)) engineCache[t] = f = Collect(t, x => !x.IsDefined(typeof(NonSerializedAttribute), false) && !x.IsLiteral);
            return f;
        }
        internal static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            if (IsEngine(t) && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !IsBcl(t) && !t.IsAbstract && !t.ContainsGenericParameters && !typeof(Delegate).IsAssignableFrom(t);
        }
        static bool Element(Type e) => !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
        /// <summary>The value Unity's serializer gives a field it found empty: "" for strings, empty arrays and lists, new [Serializable] objects.</summary>
        internal static object NewEmpty(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && Serializable(t) && !t.IsPrimitive && t != typeof(string)) return New(t);
            return null;
        }
        internal static void FillNested(object o, int depth = 0)
        {
            if (o == null || depth > 7) return;
            var t = o.GetType();
            if (t.IsValueType || o is string || o is IList || o is Object || !Serializable(t)) return;
            foreach (var f in Fields(t))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsValueType) continue;
                var v = f.GetValue(o);
                if (v == null) { v = NewEmpty(f.FieldType); if (v != null) f.SetValue(o, v); }
                FillNested(v, depth + 1);
            }
        }

        /// <summary>Serialized-field fill: empty serialized fields get Unity's defaults; at the end of a scene build an unset
        /// field of one of the stand-in's object types also gets a fresh object named after the field.</summary>
        internal static readonly HashSet<(Component, string)> leftEmpty = new HashSet<(Component, string)>();
        internal static void Fill(Component c, bool runtime = false)
        {
            var type = c.GetType();
            if (IsEngine(type)) return;
            foreach (var f in Fields(type))
            {
                var v = f.GetValue(c);
                if (typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    // Unity leaves an unassigned UnityEngine.Object field null. This stub does so
                    // only for runtime calls and for fields whose type is not an engine type.
                    // Otherwise it puts a fresh object from Fresh into the field, unless the
                    // component and field-name pair is in leftEmpty. In that case Remove takes the
                    // pair out, so the field is skipped only this once.
                    if (!runtime && ReferenceEquals(v, null) && IsEngine(f.FieldType) && !leftEmpty.Remove((c, f.Name))) { var o = Fresh(f.FieldType, f.Name); if (o != null) f.SetValue(c, o); }
                    continue;
                }
                if (f.FieldType.IsValueType) continue;
                if (v == null) { v = NewEmpty(f.FieldType); if (v != null) f.SetValue(c, v); }
                FillNested(v);
            }
        }
        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
        {
            [typeof(Renderer)] = typeof(MeshRenderer), [typeof(Collider)] = typeof(BoxCollider), [typeof(Texture)] = typeof(Texture2D),
            [typeof(UI.Graphic)] = typeof(UI.Image), [typeof(UI.MaskableGraphic)] = typeof(UI.Image), [typeof(UI.Selectable)] = typeof(UI.Button),
            [typeof(TMPro.TMP_Text)] = typeof(TMPro.TextMeshProUGUI),
        };
        /// <summary>A fresh object for an unset field. Its GameObject is kept out of the game's own global lookups
        /// (GameObject.Find, FindObjectOfType), so it never stands in for an object the code searches the scene for.</summary>
        static Object Fresh(Type t, string name)
        {
            if (concrete.TryGetValue(t, out var ct)) t = ct;
            if (t.IsAbstract || stops.Contains(t) && t != typeof(Transform) || t == typeof(AssetBundle)) return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var go = t == typeof(RectTransform) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
                go.fromFill = true;
                if (t == typeof(GameObject)) return go;
                return typeof(Transform).IsAssignableFrom(t) ? go.transform : go.AddComponent(t);
            }
            var o = (Object)New(t); o.name = name; return o;
        }

        // ---------- Instantiate ----------
        internal static Object Instantiate(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) { var a = original is Material m ? new Material(m) : original.ShallowClone(); a.name = original.name + "(Clone)"; return a; }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            Player.Suspended(() =>
            {
                var copy = CloneTree(src, map);
                foreach (var kv in map.ToList())
                    if (kv.Key is Component oc && !(oc is Transform)) CopyFields(oc, kv.Value, map);
                copy.name = src.name + "(Clone)";
                if (parent == null) { copy.tr.lp = src.tr.position; copy.tr.lr = src.tr.rotation; }
                else copy.tr.SetParent(parent, false);
                if (pos != null) { copy.tr.position = pos.Value; copy.tr.rotation = rot.Value; }
            });
            return map[original];
        }
        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.name, false, s.tr is RectTransform) { selfActive = s.selfActive, layer = s.layer, tag = s.tag };
            map[s] = d; map[s.tr] = d.tr;
            d.tr.lp = s.tr.lp; d.tr.lr = s.tr.lr; d.tr.ls = s.tr.ls;
            if (s.tr is RectTransform) CopyFields(s.tr, d.tr, map);
            foreach (var c in s.comps.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)New(c.GetType());
                n.go = d; d.comps.Add(n); n.Attached();
                if (c is Behaviour b) ((Behaviour)n).isEnabled = b.isEnabled;
                map[c] = n;
                Player.Created(n);
            }
            foreach (var ch in s.tr.children.ToArray())
            {
                if (ch.go.destroyed) continue;
                var dc = CloneTree(ch.go, map);
                dc.tr.parentT = d.tr; d.tr.children.Add(dc.tr);
            }
            return d;
        }
        static void CopyFields(object s, object d, Dictionary<Object, Object> map, int depth = 0)
        {
            bool eng = IsEngine(s.GetType());
            foreach (var f in eng ? EngineFields(s.GetType()) : Fields(s.GetType()))
                if (Copy(f.GetValue(s), f.FieldType, map, !eng, depth, out var v)) f.SetValue(d, v);
        }
        static bool Copy(object v, Type ft, Dictionary<Object, Object> map, bool user, int depth, out object r)
        {
            r = v;
            if (v == null) { if (user) r = NewEmpty(ft); return true; }
            if (v is Object o) { r = map.TryGetValue(o, out var m) ? m : o; return true; }
            var t = v.GetType();
            if (t.IsValueType || v is string || depth > 10) return true;
            if (v is Array a)
            {
                var et = t.GetElementType(); var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) if (Copy(a.GetValue(i), et, map, user, depth + 1, out var e)) na.SetValue(e, i);
                r = na; return true;
            }
            if (IsList(t))
            {
                var et = t.GetGenericArguments()[0]; var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) if (Copy(item, et, map, user, depth + 1, out var e)) nl.Add(e);
                r = nl; return true;
            }
            if (Serializable(t)) { r = New(t); CopyFields(v, r, map, depth + 1); return true; }
            return !user;
        }

        // ---------- JsonUtility ----------
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) => Fields(t).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                var f = (FieldInfo)member;
                p.Readable = p.Writable = true;
                p.PropertyName = f.Name;
                if (typeof(Object).IsAssignableFrom(f.FieldType)) { p.Converter = new ObjectRef(); p.ValueProvider = new RefProvider(p.ValueProvider); p.ShouldDeserialize = _ => false; }
                else if (!f.FieldType.IsValueType) p.ValueProvider = new NonNull(p.ValueProvider, f.FieldType);
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                c.DefaultCreator = () => New(t);
                return c;
            }
        }
        sealed class NonNull : IValueProvider
        {
            readonly IValueProvider inner; readonly Type type;
            public NonNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public object GetValue(object target) => inner.GetValue(target) ?? NewEmpty(type);
            public void SetValue(object target, object value) => inner.SetValue(target, value);
        }
        /// <summary>A UnityEngine.Object field is written as {"instanceID":N} (0 when empty) and never read back.</summary>
        sealed class RefProvider : IValueProvider
        {
            readonly IValueProvider inner;
            public RefProvider(IValueProvider inner) { this.inner = inner; }
            public object GetValue(object target) => inner.GetValue(target) is Object o && Object.Alive(o) ? o.GetInstanceID() : 0;
            public void SetValue(object target, object value) { }
        }
        sealed class ObjectRef : JsonConverter
        {
            public override bool CanConvert(Type t) => true;
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
            {
                w.WriteStartObject(); w.WritePropertyName("instanceID"); w.WriteValue((int)value); w.WriteEndObject();
            }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s) { r.Skip(); return existing; }
        }
        static readonly JsonSerializer json = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new Resolver(), MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace, ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        });
        internal static string ToJson(object obj)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            // Unity's ToJson throws an ArgumentException for a UnityEngine.Object that is neither
            // a MonoBehaviour nor a ScriptableObject; this stub has no such check.
            if (t.IsPrimitive || obj is string || obj is IEnumerable) return "{}";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw)) json.Serialize(w, obj);
            return sw.ToString();
        }
        internal static object FromJson(string text, Type t)
        {
            // Unity returns null only for a null or empty string; this stub also returns null for
            // text that is only whitespace.
            if (string.IsNullOrWhiteSpace(text)) return null;
            // Unity throws this same exception for abstract types as well; this stub rejects only
            // UnityEngine.Object types here.
            if (typeof(Object).IsAssignableFrom(t)) throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{t.Name}.'");
            var first = text.TrimStart()[0];
            if (first != '{') throw new ArgumentException(first == '[' ? "JSON must represent an object type." : "JSON parse error: Invalid value.");
            object target;
            try
            {
                using var r = new JsonTextReader(new StringReader(text));
                target = json.Deserialize(r, t);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            FillNested(target);
            return target;
        }
    }
}

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => Serialization.ToJson(obj);
        public static T FromJson<T>(string json) { var r = Serialization.FromJson(json, typeof(T)); return r == null ? default : (T)r; }
    }
}
