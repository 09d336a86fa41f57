/*
 * Overrides both DoSendEvent overloads with empty bodies, so its events are discarded.
 */
using UnityEngine;

public class AnalyticsManager_Apsalar : AnalyticsManager {

	// Functions
	protected override void DoSendEvent(string eventName) {
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams) {
	}
}
