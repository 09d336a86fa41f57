/*
 * Switches to the language named by languageName on click, skipping the call when that language is
 * already current.
 */
using UnityEngine;

public class GUIButton_Language : GUIButton
{
    public string languageName = "English";

    public override void DoClick()
    {
        if (!LocManager.Instance.IsCurrentLanguage(languageName))
        {
            LocManager.Instance.SetLanguage(languageName);
        }
    }
}
