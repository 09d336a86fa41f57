/*
 * Stops newlines from being typed into the attached NGUI input, which keeps entered names on one
 * line.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class GUINameInputValidator : MonoBehaviour
{
    private static char[] InvalidChars = { '\n' };

    private UIInput m_input;

    private void Start()
    {
        m_input = GetComponent<UIInput>();
        m_input.onValidate = OnInputValidate;
    }

    private char OnInputValidate(string text, int charIndex, char addedChar)
    {
        foreach (char invalidChar in InvalidChars)
        {
            if (addedChar == invalidChar)
            {
                // Returning '\0' tells UIInput to drop the typed character.
                return '\0';
            }
        }

        return addedChar;
    }
}
