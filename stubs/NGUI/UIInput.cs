// Stands in for NGUI's UIInput: an editable text field; Type lets the host type into it.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// Returns the character to add, or '\0' to drop it
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public string value = string.Empty;
	// Whether the field has the keyboard
	public bool isSelected;
	public OnValidate onValidate;
	// Run as the text changes
	public List<EventDelegate> onChange = new List<EventDelegate>();

	// Adds each character at the end, as onValidate lets it
	public void Type(string text)
	{
		foreach (char typed in text)
		{
			char c = (onValidate != null) ? onValidate(value, value.Length, typed) : typed;
			if (c != '\0')
			{
				value += c;
				EventDelegate.Execute(onChange);
			}
		}
	}
}
