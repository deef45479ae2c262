/*
 * Shows both dropdowns' selected indices in a label when the button is clicked.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder, dropdownWithPlaceholder;


    public void OnButtonClick()
    {
        // Only the placeholder dropdown is checked; its -1 means nothing is picked. Picks 2 and 0
        // show "Selected values:\n2 - 0".
        text.text = dropdownWithPlaceholder.value > -1
            ? "Selected values:\n" + dropdownWithoutPlaceholder.value.ToString() + " - " + dropdownWithPlaceholder.value.ToString() : "Error: Please make a selection";
    }


}
