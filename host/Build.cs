// Helpers that the scene builders use to lay out objects, as a scene file would hold them.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Build
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

        /// <summary>A new object under parent (a root when parent is null).</summary>
        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static GameObject Obj(string name, GameObject parent, bool active = true) => Obj(name, parent?.transform, active);

        /// <summary>A new UI object (with a RectTransform) carrying T.</summary>
        public static T UI<T>(string name, Transform parent, bool active = true) where T : Component
        {
            var go = Obj(name, parent, active);
            go.AddComponent<RectTransform>();
            return typeof(T) == typeof(RectTransform) ? go.GetComponent<T>() : go.AddComponent<T>();
        }

        public static T UI<T>(string name, GameObject parent, bool active = true) where T : Component => UI<T>(name, parent?.transform, active);

        public static Text Text(string name, GameObject parent, string text = "")
        {
            var t = UI<Text>(name, parent);
            t.text = text;
            return t;
        }

        /// <summary>A button with a Text child holding its label.</summary>
        public static Button Button(string name, GameObject parent, string label = "", bool active = true)
        {
            var b = UI<Button>(name, parent, active);
            b.gameObject.AddComponent<Image>();
            Text("Text", b.gameObject, label);
            return b;
        }

        /// <summary>Sets a field the way the inspector does: public or [SerializeField] private, on the class or a base class.</summary>
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = Field(target, field);
            f.SetValue(f.IsStatic ? null : target, value);
        }

        public static T Get<T>(object target, string field)
        {
            FieldInfo f = Field(target, field);
            return (T)f.GetValue(f.IsStatic ? null : target);
        }

        static FieldInfo Field(object target, string field)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
