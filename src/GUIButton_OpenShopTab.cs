/*
 * Opens the hub shop on a chosen item set: the set is selected on the shop screen before the
 * transition to it starts, using the "shop" background.
 */
using UnityEngine;

public class GUIButton_OpenShopTab : GUIButton
{
    public string itemSetName;

    public override void DoClick()
    {
        GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();
        shopScreen.SelectItemSet(itemSetName);
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopScreen, "shop", false);
    }
}
