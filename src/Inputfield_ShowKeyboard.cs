/*
 * Handles select and deselect events: selecting an object with a legacy InputField focuses it and
 * opens the on-screen keyboard, and deselecting sets TouchScreenKeyboard.hideInput.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Inputfield_ShowKeyboard : MonoBehaviour
{
    // Select Input field
    public void OnSelect(BaseEventData eventData)
    {
        // Selected objects without an InputField are ignored.
        InputField clickedInputField = eventData.selectedObject.GetComponent<InputField>();

        if (clickedInputField != null)
        {
            // Activate the clicked InputField
            clickedInputField.ActivateInputField();

            // Open keyboard
            TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        // Close keyboard
        TouchScreenKeyboard.hideInput = true;
    }
}
