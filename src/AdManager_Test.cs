using UnityEngine;
using System.Collections;

// Ad manager implementation for testing
public class AdManager_Test : AdManager {

	public bool testCanShowVideo = true;
	public float testShowVideoDuration = 3f;

	public override bool CanShowVideo() { return testCanShowVideo; }

	public override void ShowVideo(ShowVideoFinished callback) {
		// The callback comes from a coroutine, so it never fires if this GameObject is deactivated
		// or destroyed first.
		StartCoroutine(RunShowVideo(callback));
	}

	IEnumerator RunShowVideo(ShowVideoFinished callback) {
		// Simulate the video taking the test duration to play
		yield return new WaitForSeconds(testShowVideoDuration);

		// Callback with shown = true
		callback(true);
	}

	/// <summary>
	/// Always reports an interstitial as shown.
	/// </summary>
	public override bool ShowInterstitial() { return true; }
}
