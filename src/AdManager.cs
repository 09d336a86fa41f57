using UnityEngine;

// Management class for showing video ads
public class AdManager : MonoBehaviour {

	// Types
	public delegate void ShowVideoFinished(bool shown);

	// Statics
	public static AdManager Instance;

	// Functions

	// Check if we can show a video ad right now - this is usually used to determine if we want to show the player a video ad button
	public virtual bool CanShowVideo() { return false; }

	// Show a video ad if we have one available - callback will be called once we have finished showing the ad
	public virtual void ShowVideo(ShowVideoFinished callback) {
		// The base never has a video, so the callback runs at once, before ShowVideo returns, with
		// false.
		callback(false);
	}

	// Show an interstitial ad if we have one available - returns whether one was shown
	public virtual bool ShowInterstitial() { return false; }

	// Monobehaviour
	protected virtual void Awake() {
		// Whichever manager awakes last becomes Instance.
		Instance = this;
	}
}
