using UnityEngine;

// Currently no platforms send analytics events to Unity Analytics
// So basically move along, nothing to see here
public class AnalyticsManager_Unity : AnalyticsManager_None {
}
