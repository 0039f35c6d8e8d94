using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A searchable TMP dropdown: typing in the child input field filters the options.
/// </summary>
public class ItemSearch : MonoBehaviour
{
    public static ItemSearch ins;

    public TMP_InputField searchInputField;
    public TMP_Dropdown dropdown;
    private List<string> allOptions;

    void Awake()
    {
        ins = this;
    }


    void Start()
    {
        // The input field must be the third child, and the dropdown must be on this same object.
        searchInputField = this.transform.GetChild(2).GetComponent<TMP_InputField>();
        dropdown = this.transform.GetComponent<TMP_Dropdown>();

        // Store all the original options
        allOptions = new List<string>(dropdown.options.Count);
        foreach (TMP_Dropdown.OptionData option in dropdown.options)
        {
            allOptions.Add(option.text);
        }

        // Add listener to the InputField
        searchInputField.onValueChanged.AddListener(FilterDropdown);
        searchInputField.onSelect.AddListener(delegate { dropdown.Show(); }); // Show dropdown on input field select

        // Add listener to the dropdown for when an option is selected
        dropdown.onValueChanged.AddListener(SelectOption);
    }

    void FilterDropdown(string searchText)
    {
        // Clear previous options in the dropdown
        dropdown.ClearOptions();

        // Show all options if there is no search text
        if (string.IsNullOrEmpty(searchText))
        {
            dropdown.AddOptions(allOptions.ConvertAll(option => new TMP_Dropdown.OptionData(option)));
        }
        else
        {
            // Filter options based on search text
            var filteredOptions = allOptions.FindAll(option => option.ToLower().Contains(searchText.ToLower()));

            // Refill the dropdown with the filtered options
            dropdown.AddOptions(filteredOptions.ConvertAll(option => new TMP_Dropdown.OptionData(option)));
        }

        // Keep the dropdown open while searching
        StartCoroutine(ForceDropdownRefresh());
    }

    // This coroutine helps to ensure that the dropdown list stays open and caret is still visible.
    IEnumerator ForceDropdownRefresh()
    {
        // Hide the dropdown first
        dropdown.Hide();
        // Show runs a frame after Hide, so the list opens with the new options.
        yield return null;

        // Show the dropdown again
        dropdown.Show();

        // Focus back on the input field (this keeps the search textbox focused)
        searchInputField.Select();

        // Move caret to the end of the text
        searchInputField.caretPosition = searchInputField.text.Length;
    }

    void SelectOption(int index)
    {
        // Make sure the dropdown is updated with the selected option text
        if (index < 0 || index >= dropdown.options.Count)
        {
            return;
        }

        // Without notify: the filter it fired showed the dropdown again the next frame.
        searchInputField.SetTextWithoutNotify(dropdown.options[index].text);

        // Hide the dropdown after selection
        dropdown.Hide();
    }

    /// <summary>
    /// Looks for a legacy InputField, so a TMP_InputField on the selected object opens no keyboard.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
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
