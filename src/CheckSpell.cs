/*
 * Keeps an InputField's text to a letter followed by letters or digits, and reverts any edit that
 * breaks this pattern to the last accepted value.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class CheckSpell : MonoBehaviour {

    public InputField inputField;
    private Regex rgx;

    private string oldValue = string.Empty;

    private void Start () {
        rgx = new Regex("^\\b[a-zA-Z]+[a-zA-Z0-9]*$");
        inputField.onValueChanged.AddListener(OnValueChanged);
    }

    /// <summary>
    /// For example, "ab1" is kept, while typing "1" into an empty field reverts it to empty.
    /// Clearing the field resets oldValue, so after clearing, a rejected edit reverts to empty
    /// rather than to older text.
    /// </summary>
    private void OnValueChanged (string newValue) {
        if (string.IsNullOrEmpty(newValue)) {
            oldValue = string.Empty;
            return;
        }
        if (!rgx.IsMatch(newValue)) {
            inputField.text = oldValue;
        } else {
            oldValue = newValue;
        }
    }
}
