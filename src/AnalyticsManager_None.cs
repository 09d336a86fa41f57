using UnityEngine;

// Dummy implementation of AnalyticsManager for platforms where analytics are not supported
public class AnalyticsManager_None : AnalyticsManager {

	// Functions
	protected override void DoSendEvent(string eventName) {
	}

	/// <summary>
	/// The event and its parameters are discarded.
	/// </summary>
	protected override void DoSendEvent(string eventName, params object[] keyValueParams) {
	}
}
