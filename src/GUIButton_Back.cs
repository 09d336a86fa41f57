/*
 * Sends a back action to the current screen on click, unless that screen is mid-transition.
 */
using UnityEngine;

public class GUIButton_Back : GUIButton
{
    public override void DoClick()
    {
        if (!GUIScreenManager.CurrentScreen.IsTransitioning)
        {
            GUIScreenManager.CurrentScreen.OnBack();
        }
    }
}
