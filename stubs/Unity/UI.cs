// Stands in for Unity's UnityEngine.Events (UnityEvent), UnityEngine.EventSystems (EventSystem, event data, handler
// interfaces, ExecuteEvents) and UnityEngine.UI (uGUI components). No drawing: components keep their values and
// raise their events as Unity does. InputFieldBase and DropdownBase (UnityEngine.StandIn, at the end) are the stand-in's
// own: the one body each of the uGUI and TextMesh Pro input fields and dropdowns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener set up "in the scene" (copied by Instantiate, its target remapped into the copy).</summary>
    [Serializable]
    internal sealed class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;   // the inspector's static argument (a bool for SetActive, ...), used instead of the event's
        internal void Invoke(object[] args)
        {
            if (!Object.Alive(target)) return;
            if (argument != null) args = new[] { argument };
            var m = Player.FindMethod(target.GetType(), methodName, args.Length) ?? Player.FindMethod(target.GetType(), methodName, 0);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) when (e.InnerException != null) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> persistent = new List<PersistentCall>();
        internal void AddPersistent(Object target, string method, object argument) => persistent.Add(new PersistentCall { target = target, methodName = method, argument = argument });
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        List<UnityAction> Calls => calls ??= new List<UnityAction>();
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void RemoveAllListeners() => Calls.Clear();
        public void Invoke()
        {
            foreach (var p in persistent.ToArray()) p.Invoke(new object[0]);
            foreach (var c in Calls.ToArray()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        List<UnityAction<T0>> Calls => calls ??= new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => Calls.Remove(call);
        public void RemoveAllListeners() => Calls.Clear();
        public void Invoke(T0 arg0)
        {
            foreach (var p in persistent.ToArray()) p.Invoke(new object[] { arg0 });
            foreach (var c in Calls.ToArray()) c(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        [NonSerialized] GameObject selected;
        public static EventSystem current
        {
            get => systems.FirstOrDefault(Alive);
            set { systems.Remove(value); if (value != null) systems.Insert(0, value); }
        }
        public bool alreadySelecting { get; private set; }
        public GameObject currentSelectedGameObject => selected;
        protected override void OnEnable() => systems.Add(this);
        protected override void OnDisable() { systems.Remove(this); }
        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
        /// <summary>Sends OnDeselect to the old selection and OnSelect to the new one (ISelectHandler/IDeselectHandler).</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            alreadySelecting = true;
            try
            {
                if (selected == this.selected) return;
                ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
                this.selected = selected;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally { alreadySelecting = false; }
        }
        /// <summary>true when the host points at a UI object.</summary>
        public bool IsPointerOverGameObject() => Player.PointedAt != null && Player.PointedAt.activeInHierarchy && Player.PointedAt.transform is RectTransform;
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();
    }

    public class BaseEventData
    {
        readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
        public GameObject selectedObject { get => system?.currentSelectedGameObject; set => system?.SetSelectedGameObject(value, this); }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    /// <summary>Calls a handler interface on every active, enabled component of the target that implements it.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<ISelectHandler> selectHandler => (h, e) => h.OnSelect(e);
        public static EventFunction<IDeselectHandler> deselectHandler => (h, e) => h.OnDeselect(e);
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var hs = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var h in hs) functor(h, eventData);
            return hs.Count > 0;
        }
    }

    public abstract class BaseInputModule : UIBehaviour { }
    public abstract class BaseRaycaster : UIBehaviour { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string t = "";
        public virtual string text { get => t; set => t = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;
        Graphic targetGraphic;
        public Image image => targetGraphic as Image;
        /// <summary>As Unity: an unset target graphic becomes the object's own Graphic.</summary>
        protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }
        public virtual bool IsInteractable() => interactable;
        /// <summary>Makes this the EventSystem's selected object.</summary>
        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();
        public void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        public void UnregisterToggle(Toggle t) => toggles.Remove(t);
        public void NotifyToggleOn(Toggle on)
        {
            foreach (var t in toggles.ToArray()) if (t != on && Alive(t)) t.isOn = false;
        }
        public bool AnyTogglesOn() => toggles.Any(t => Alive(t) && t.isOn);
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool on;
        ToggleGroup grp;
        public ToggleGroup group { get => grp; set { grp?.UnregisterToggle(this); grp = value; if (value != null) { value.RegisterToggle(this); if (on) value.NotifyToggleOn(this); } } }
        protected override void OnEnable() { if (grp != null) grp.RegisterToggle(this); }
        /// <summary>Fires onValueChanged only when the value changes; in a group, turning on turns the others off.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (grp != null && grp.isActiveAndEnabled && IsActive() && (on || !grp.AnyTogglesOn()))
                {
                    on = true;
                    grp.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(on);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        float min = 0f, max = 1f, val;
        public float minValue { get => min; set { min = value; Set(val); } }
        public float maxValue { get => max; set { max = value; Set(val); } }
        /// <summary>Clamped to [minValue, maxValue]; fires onValueChanged only on change.</summary>
        public virtual float value { get => val; set => Set(value); }
        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(min, max), Mathf.Max(min, max));
            if (val == v) return;
            val = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : InputFieldBase<InputField> { }

    public class Dropdown : DropdownBase<Dropdown> { }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup { }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }
}

namespace UnityEngine.StandIn
{
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>The stand-in's own sharing, not a Unity type: the one body of UI.InputField and TMPro.TMP_InputField.
    /// T is the class it serves, so each keeps its own nested event types as in Unity. The typed text (the host's "type");
    /// setting it fires onValueChanged when it changes. Selecting it focuses it; leaving it or disabling it unfocuses it.</summary>
    public abstract class InputFieldBase<T> : Selectable where T : InputFieldBase<T>
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public int caretPosition { get; set; }
        [field: NonSerialized] public bool isFocused { get; private set; }
        string t = "";
        public string text
        {
            get => t;
            set
            {
                value ??= "";
                if (t == value) return;
                t = value;
                caretPosition = Math.Min(caretPosition, t.Length);
                onValueChanged.Invoke(t);
            }
        }
        /// <summary>Sets the text without firing onValueChanged.</summary>
        public void SetTextWithoutNotify(string input) { t = input ?? ""; caretPosition = Math.Min(caretPosition, t.Length); }
        public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { isFocused = false; base.OnDeselect(eventData); }
        protected override void OnDisable() { isFocused = false; }
    }

    /// <summary>The stand-in's own sharing, not a Unity type: the one body of UI.Dropdown and TMPro.TMP_Dropdown.
    /// T is the class it serves, so each keeps its own nested OptionData and DropdownEvent types as in Unity.</summary>
    public abstract class DropdownBase<T> : Selectable where T : DropdownBase<T>
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get => opts; set => opts = value ?? new List<OptionData>(); }
        List<OptionData> opts = new List<OptionData>();
        int v;
        /// <summary>Clamped to the options; fires onValueChanged only on change (nothing happens while there are no options).</summary>
        public int value
        {
            get => v;
            set
            {
                if (value == v || opts.Count == 0) return;
                v = Mathf.Clamp(value, 0, opts.Count - 1);
                onValueChanged.Invoke(v);
            }
        }
        /// <summary>No caption is drawn here.</summary>
        public void RefreshShownValue() { }
        public void AddOptions(List<OptionData> options) => opts.AddRange(options);
        public void AddOptions(List<string> options) => opts.AddRange(options.Select(o => new OptionData(o)));
        public void ClearOptions() { opts.Clear(); v = 0; }
        /// <summary>No list is drawn here; IsExpanded tells whether it would be open.</summary>
        public bool IsExpanded { get; private set; }
        public void Show() => IsExpanded = true;
        public void Hide() => IsExpanded = false;
    }
}
