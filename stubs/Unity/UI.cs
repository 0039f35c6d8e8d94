// Stands in for Unity's UnityEngine.Events (UnityEvent), UnityEngine.EventSystems (EventSystem, event data, handler
// interfaces, ExecuteEvents) and UnityEngine.UI (uGUI components). No drawing: components keep their values and
// raise their events as Unity does.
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
        public abstract void RemoveAllListeners();
        internal void AddPersistent(Object target, string method, object argument) => persistent.Add(new PersistentCall { target = target, methodName = method, argument = argument });
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        List<UnityAction> Calls => calls ??= new List<UnityAction>();
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void RemoveListener(UnityAction call) => Calls.Remove(call);
        public override void RemoveAllListeners() => Calls.Clear();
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
        public override void RemoveAllListeners() => Calls.Clear();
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
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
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
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int pointerId { get; set; } = -1;
        public GameObject pointerDrag { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    /// <summary>Calls a handler interface on every active, enabled component of the target that implements it.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static EventFunction<IDragHandler> dragHandler => (h, e) => h.OnDrag((PointerEventData)e);
        public static EventFunction<IEndDragHandler> endDragHandler => (h, e) => h.OnEndDrag((PointerEventData)e);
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
        public RectTransform rectTransform => transform as RectTransform;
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
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        float fill = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        /// <summary>As Unity: an unset target graphic becomes the object's own Graphic.</summary>
        protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent) { var g = t.GetComponent<CanvasGroup>(); if (g != null && g.enabled && !g.interactable) return false; }
            return true;
        }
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

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        [NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        public void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        public void UnregisterToggle(Toggle t) => toggles.Remove(t);
        public void NotifyToggleOn(Toggle on, bool sendCallback = true)
        {
            foreach (var t in toggles.ToArray()) if (t != on && Alive(t)) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }
        public bool AnyTogglesOn() => toggles.Any(t => Alive(t) && t.isOn);
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool on;
        ToggleGroup grp;
        public ToggleGroup group { get => grp; set { grp?.UnregisterToggle(this); grp = value; if (value != null) { value.RegisterToggle(this); if (on) value.NotifyToggleOn(this); } } }
        protected override void OnEnable() { if (grp != null) grp.RegisterToggle(this); }
        /// <summary>Fires onValueChanged only when the value changes; in a group, turning on turns the others off.</summary>
        public bool isOn { get => on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        void Set(bool value, bool send)
        {
            if (on == value) return;
            on = value;
            if (grp != null && grp.isActiveAndEnabled && IsActive() && (on || (!grp.AnyTogglesOn() && !grp.allowSwitchOff)))
            {
                on = true;
                grp.NotifyToggleOn(this, send);
            }
            if (send) onValueChanged.Invoke(on);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        float min = 0f, max = 1f, val;
        bool whole;
        public float minValue { get => min; set { min = value; Set(val, true); } }
        public float maxValue { get => max; set { max = value; Set(val, true); } }
        public bool wholeNumbers { get => whole; set { whole = value; Set(val, true); } }
        /// <summary>Clamped to [minValue, maxValue] (rounded if wholeNumbers); fires onValueChanged only on change.</summary>
        public virtual float value { get => whole ? Mathf.Round(val) : val; set => Set(value, true); }
        public void SetValueWithoutNotify(float input) => Set(input, false);
        void Set(float input, bool send)
        {
            float v = Mathf.Clamp(input, Mathf.Min(min, max), Mathf.Max(min, max));
            if (whole) v = Mathf.Round(v);
            if (val == v) return;
            val = v;
            if (send) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        float v;
        public float value { get => v; set { var c = Mathf.Clamp01(value); if (c == v) return; v = c; onValueChanged.Invoke(v); } }
        public float size { get; set; } = 0.2f;
        public int numberOfSteps { get; set; }
    }

    /// <summary>The typed text; setting it fires onValueChanged when it changes (the host's "type").</summary>
    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public Text textComponent { get; set; }
        public int characterLimit { get; set; }
        public int caretPosition { get; set; }
        [field: NonSerialized] public bool isFocused { get; private set; }
        string t = "";
        public string text { get => t; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        void SetText(string value, bool send)
        {
            value ??= "";
            if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
            if (t == value) return;
            t = value;
            if (textComponent != null) textComponent.text = value;
            caretPosition = Math.Min(caretPosition, t.Length);
            if (send) onValueChanged.Invoke(t);
        }
        public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }
        public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(t); }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        protected override void OnDisable() { isFocused = false; }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text; [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public List<OptionData> options { get => opts; set { opts = value ?? new List<OptionData>(); RefreshShownValue(); } }
        List<OptionData> opts = new List<OptionData>();
        public Text captionText { get; set; }
        [field: NonSerialized] public bool IsExpanded { get; private set; }
        int v;
        /// <summary>Clamped to the options; fires onValueChanged only on change (nothing happens while there are no options).</summary>
        public int value { get => v; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int input, bool send)
        {
            if (input == v || opts.Count == 0) return;
            v = Mathf.Clamp(input, 0, opts.Count - 1);
            RefreshShownValue();
            if (send) onValueChanged.Invoke(v);
        }
        public void RefreshShownValue()
        {
            var d = v >= 0 && v < opts.Count ? opts[v] : new OptionData();
            if (captionText != null) captionText.text = d.text ?? "";
        }
        public void AddOptions(List<OptionData> options) { opts.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { opts.AddRange(options.Select(o => new OptionData(o))); RefreshShownValue(); }
        public void ClearOptions() { opts.Clear(); v = 0; RefreshShownValue(); }
        public void Show() { if (IsActive() && IsInteractable()) IsExpanded = true; }
        public void Hide() => IsExpanded = false;
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        Vector2 pos = new Vector2(0, 1);
        public Vector2 normalizedPosition { get => pos; set { if (pos == value) return; pos = value; onValueChanged.Invoke(pos); } }
        public float verticalNormalizedPosition { get => pos.y; set => normalizedPosition = new Vector2(pos.x, value); }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }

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
        public float scaleFactor { get; set; } = 1f;
    }
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster { }
}
