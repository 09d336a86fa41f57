/*
 * Pushes the assigned screen through the screen manager when clicked.
 */
using UnityEngine;

public class GUIButton_PushScreen : GUIButton
{
    public GUIScreen screen;

    public string tutorialPageSetName;

    public override void DoClick()
    {
        GUIScreenManager.PushScreen(screen);
    }
}
