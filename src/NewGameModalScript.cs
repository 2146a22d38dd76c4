/*
 * Holds a reference to the new game modal's text input field.
 */
using TMPro;
using UnityEngine;

public class NewGameModalScript : MonoBehaviour {
    public TMP_InputField inputField;
}
