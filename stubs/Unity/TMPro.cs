// Stands in for TextMesh Pro (TMPro): text components, TMP_InputField and TMP_Dropdown, keeping values and raising
// their events as the package does. No text layout or rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string t = "";
        public virtual string text { get => t; set => t = value ?? ""; }
    }
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>The typed text; setting it fires onValueChanged when it changes. Selecting it fires onSelect and focuses it;
    /// leaving it fires onEndEdit and onDeselect.</summary>
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public TMP_Text textComponent { get; set; }
        public int caretPosition { get; set; }
        [field: NonSerialized] public bool isFocused { get; private set; }
        string t = "";
        public string text { get => t; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        void SetText(string value, bool send)
        {
            value ??= "";
            if (t == value) return;
            t = value;
            if (textComponent != null) textComponent.text = value;
            caretPosition = Math.Min(caretPosition, t.Length);
            if (send) onValueChanged.Invoke(t);
        }
        public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }
        public void DeactivateInputField(bool clearSelection = false) { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(t); }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); onSelect.Invoke(t); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); onDeselect.Invoke(t); base.OnDeselect(eventData); }
        protected override void OnDisable() { isFocused = false; }
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler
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
        public TMP_Text captionText { get; set; }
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
}
