/*
 * Static SendEvent calls go to the instance whose Awake ran last, through virtual DoSendEvent
 * overloads that subclasses override; with no instance set, events are dropped.
 */
using UnityEngine;

// Management class for sending analytics events
public class AnalyticsManager : MonoBehaviour {

	// Statics
	public static AnalyticsManager Instance;

	// Static functions
	public static void SendEvent(string eventName) {
		if(Instance) {
			Instance.DoSendEvent(eventName);
		}
	}

	public static void SendEvent(string eventName, params object[] keyValueParams) {
		if(Instance) {
			Instance.DoSendEvent(eventName, keyValueParams);
		}
	}

	/// <summary>
	/// Bands a value for event parameters: at or below float.Epsilon gives "none", below the bucket
	/// size gives "&lt;10" for size 10, otherwise it rounds down, so 27 gives "20".
	/// </summary>
	public static string GetBucketValue(float value, int bucketSize) {
		if(value <= float.Epsilon) {
			return "none";
		} else if(value < bucketSize) {
			return "<" + bucketSize;
		} else {
			return (Mathf.FloorToInt(value / bucketSize) * bucketSize).ToString();
		}
	}

	// Functions
	protected virtual void DoSendEvent(string eventName) { }
	protected virtual void DoSendEvent(string eventName, params object[] keyValueParams) { }

	// Monobehaviour
	protected virtual void Awake() {
		Instance = this;
	}
}
