// Stands in for TextMesh Pro (TMPro): text components, TMP_InputField and TMP_Dropdown, keeping values and raising
// their events as the package does. No text layout or rendering.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string t = "";
        public virtual string text { get => t; set => t = value ?? ""; }
    }
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>As UI.InputField; selecting it also fires onSelect.</summary>
    public class TMP_InputField : InputFieldBase<TMP_InputField>
    {
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public override void OnSelect(BaseEventData eventData) { onSelect.Invoke(text); base.OnSelect(eventData); }
    }

    public class TMP_Dropdown : DropdownBase<TMP_Dropdown> { }
}
