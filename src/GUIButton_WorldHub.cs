/*
 * Starts the hub screen's transition away from the title, passing null and an empty string.
 */
using UnityEngine;

public class GUIButton_WorldHub : GUIButton
{
    public override void DoClick()
    {
        GUIScreen.Get<GUIScreen_Hub>().TransitionFromTitle(null, string.Empty);
    }
}
