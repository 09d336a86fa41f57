using UnityEngine;
using System.Text;

// Test implementation of AnalyticsManager for debugging
public class AnalyticsManager_Test : AnalyticsManager {

	// Functions
	protected override void DoSendEvent(string eventName) {
	}

	protected override void DoSendEvent(string eventName, params object[] keyValueParams) {
		// Create a string containing the event parameters
		StringBuilder eventBuilder = new StringBuilder("Analytics event: ");
		// Reads key-value pairs. A trailing key with no value is skipped, and so is an empty
		// array.
		for(int i = 0; i < keyValueParams.Length - 1; i += 2) {
			eventBuilder.AppendFormat(", {0} = {1}", keyValueParams[i], keyValueParams[i + 1]);
		}
	}
}
