/*
 * Opens the assigned screen through the hub transition screen with a named background, "overlay"
 * unless set otherwise.
 */
using UnityEngine;

public class GUIButton_PushHubScreen : GUIButton
{
    public GUIScreen screen;

    public string backgroundName = "overlay";

    public override void DoClick()
    {
        GUIScreen_Hub hubScreen = GUIScreen.Get<GUIScreen_Hub>();
        // Clicks are dropped while the hub is open and still moving from the title to a screen.
        if (hubScreen.IsOpen && hubScreen.IsTransitioningFromTitleToScreen)
        {
            return;
        }
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, backgroundName, false);
    }
}
