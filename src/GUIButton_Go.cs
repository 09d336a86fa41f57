/*
 * Starts the current mission when clicked.
 */
using UnityEngine;

public class GUIButton_Go : GUIButton
{
    public override void DoClick()
    {
        Mission.Instance.Begin();
    }
}
