/*
 * Pops and pushes the assigned screen on click, and each frame tints an optional sprite to show
 * whether that screen is open.
 */
using System;
using UnityEngine;

public class GUIButton_PopAndPushScreen : GUIButton
{
    [Serializable]
    public class StateColours
    {
        public UISprite sprite;

        public Color normalColour = Color.white;

        public Color activeColour = Color.yellow;
    }

    public GUIScreen screen;

    public StateColours stateColours;

    public override void DoClick()
    {
        GUIScreenManager.PopAndPushScreen(screen);
    }

    private void Update()
    {
        if ((bool)stateColours.sprite)
        {
            // The screen is looked up by the assigned screen's name; when it is open the sprite
            // takes activeColour, yellow by default, otherwise normalColour, white by default.
            stateColours.sprite.color = ((!GUIScreen.Find(screen.name).IsOpen) ? stateColours.normalColour : stateColours.activeColour);
        }
    }
}
