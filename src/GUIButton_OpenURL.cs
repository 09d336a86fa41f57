/*
 * Opens the configured address through Application.OpenURL when clicked.
 */
using UnityEngine;

public class GUIButton_OpenURL : GUIButton
{
    public string url = "http://support.example/help";

    public override void DoClick()
    {
        Application.OpenURL(url);
    }
}
