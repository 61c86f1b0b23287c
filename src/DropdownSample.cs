/*
 * On button click, writes both dropdowns' selected indexes to the text, or an error when the
 * placeholder dropdown has no selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        // A value of -1 means no option is chosen.
        text.text = dropdownWithPlaceholder.value <= -1
                ? "Error: Please make a selection"
                : "Selected values:\n" + dropdownWithoutPlaceholder.value.ToString()
                + " - " + dropdownWithPlaceholder.value.ToString();
    }
}
