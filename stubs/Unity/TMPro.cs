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
    public sealed class TMP_FontAsset : UnityEngine.Object { }
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Justified = 520 }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    public abstract class TMP_Text : MaskableGraphic
    {
        string t = "";
        public virtual string text { get => t; set => t = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool richText { get; set; } = true;
        public bool enableWordWrapping { get; set; } = true;
        public bool enableAutoSizing { get; set; }
        public TextOverflowModes overflowMode { get; set; }
        public Color32 faceColor { get => color; set => color = value; }
        public bool isTextOverflowing => false;
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    /// <summary>The typed text; setting it fires onValueChanged when it changes. Selecting it fires onSelect and focuses it;
    /// leaving it fires onEndEdit and onDeselect.</summary>
    public class TMP_InputField : Selectable, ISubmitHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public OnValidateInput onValidateInput { get; set; }
        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        public LineType lineType { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public int characterLimit { get; set; }
        public bool readOnly { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public bool shouldHideSoftKeyboard { get; set; }
        public int caretPosition { get; set; }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public int selectionAnchorPosition { get; set; }
        public int selectionFocusPosition { get; set; }
        public float pointSize { get; set; } = 14f;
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
            if (textComponent != null) textComponent.text = contentType == ContentType.Password || inputType == InputType.Password ? new string('*', value.Length) : value;
            caretPosition = Math.Min(caretPosition, t.Length);
            if (send) onValueChanged.Invoke(t);
        }
        public void ActivateInputField() { if (IsActive() && IsInteractable()) isFocused = true; }
        public void DeactivateInputField(bool clearSelection = false) { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(t); }
        public void ForceLabelUpdate() { }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); onSelect.Invoke(t); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); onDeselect.Invoke(t); base.OnDeselect(eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) { onSubmit.Invoke(t); DeactivateInputField(); } }
        protected override void OnDisable() { isFocused = false; }
    }

    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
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
        public Image captionImage { get; set; }
        public TMP_Text itemText { get; set; }
        public Image itemImage { get; set; }
        public Graphic placeholder { get; set; }
        public RectTransform template { get; set; }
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
            if (captionImage != null) { captionImage.sprite = d.image; captionImage.enabled = d.image != null; }
        }
        public void AddOptions(List<OptionData> options) { opts.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { opts.AddRange(options.Select(o => new OptionData(o))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { opts.AddRange(options.Select(o => new OptionData(o))); RefreshShownValue(); }
        public void ClearOptions() { opts.Clear(); v = 0; RefreshShownValue(); }
        public void Show() { if (IsActive() && IsInteractable()) IsExpanded = true; }
        public void Hide() => IsExpanded = false;
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
    }
}
