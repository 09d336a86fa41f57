using UnityEngine;

/// <summary>
/// Derives from the None manager, so events still go nowhere. These fields only hold connection and
/// queue settings.
/// </summary>
public class AnalyticsManager_Countly : AnalyticsManager_None {

	// Variables
	public string appKey;
	public string appHost = "https://cloud.count.ly";		// Please be aware that you HAVE to use HTTPS connection in order to ensure user data safety
	public float updateInterval = 60f;						// Timer interval at which Countly should do network requests to report user's state (events, timed events, etc.)
	public int eventSendThreshold = 10;						// Maximum number of events that should stay queued on the device before Countly should attempt to send them
	public int queueLimit = 1024;							// If queue surpasses limit then first events will be dropped
	public bool queueUsesStorage = true;                    // Should HTTP hits be stored locally first or do it directly within program memory
}
