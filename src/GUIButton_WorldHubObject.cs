/*
 * Keeps a button over a scene object found by name and opens a hub screen when clicked. Awake
 * waits three seconds, then init looks the target up and starts a repeating UpdatePos. Every 0.01
 * seconds UpdatePos copies the target's position and rotation, and its scale relative to the scale
 * it had at init.
 */
using UnityEngine;

public class GUIButton_WorldHubObject : GUIButton
{
    [Header("World hub object")]
    public GUIScreen screen;

    public Transform target;

    public string targetName;

    public string oppoTargetName;

    public string backgroundName = "profile";

    private Vector3 m_initialTargetLocalScale;

    public override void DoClick()
    {
        GUIScreen_Hub hubScreen = GUIScreen.Get<GUIScreen_Hub>();
        // Clicks are ignored while the hub is open and still moving from the title to a screen.
        if (hubScreen.IsOpen && hubScreen.IsTransitioningFromTitleToScreen)
        {
            return;
        }

        // The shop background also reports an event through the SDK manager before the transition.
        if (backgroundName == "shop")
        {
            Yodo1SDKManager.EventWithJson("SHOW_SHOP", "wooden");
        }
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, backgroundName, false);
    }

    private void UpdatePos()
    {
        if ((bool)this.target)
        {
            base.transform.position = this.target.position;
            base.transform.rotation = this.target.rotation;
            Vector3 lossyScale = this.target.lossyScale;
            // Dividing by the target's local scale at init leaves only scale from its parents plus
            // any later change: a target of local scale 2 under a parent of 0.5 has lossy scale 1,
            // so the button gets 0.5.
            lossyScale.x /= this.m_initialTargetLocalScale.x;
            lossyScale.y /= this.m_initialTargetLocalScale.y;
            lossyScale.z /= this.m_initialTargetLocalScale.z;
            base.transform.localScale = lossyScale;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        this.Invoke("init", 3.0f);
    }


    public void init()
    {
        GameObject targetObject;
        // The SDK check decides which of the two name fields is searched.
        if (Yodo1SDKManager.isUseOPPO())
        {
            targetObject = GameObject.Find(oppoTargetName);
        }
        else
        {
            targetObject = GameObject.Find(targetName);
        }
        if ((bool)targetObject)
        {
            this.target = targetObject.transform;
            m_initialTargetLocalScale = this.target.localScale;
        }
        // Started even when no target was found; UpdatePos then does nothing unless target was set
        // elsewhere.
        InvokeRepeating("UpdatePos", 0.01f, 0.01f);
    }
}
