/*
 * Maps a deep-link message of share, pvp or shop to a hub transition to the photos, versus or shop
 * screen; any other message does nothing.
 */
using UnityEngine;

public class SDKCallBack : MonoBehaviour {

	public void KTDeepLinkCallback(string msg)
	{
		if(msg.Equals("share"))
		{
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubPhotos>(),"photos",false);
		}
		else if(msg.Equals("pvp"))
		{		
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubVersus>(),"versus",false);
		}
		else if(msg.Equals("shop"))
		{
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubShop>(),"shop",false);
		}
	}
}
