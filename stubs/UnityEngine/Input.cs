// Stands in for UnityEngine.Input: there is no input device; only the host presses keys and buttons.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// Key and button names held down, and those pressed this frame, as the host sets them.
		public static readonly HashSet<string> held = new HashSet<string>();
		public static readonly HashSet<string> pressedThisFrame = new HashSet<string>();

		public static bool GetKey(string name) { return held.Contains(name); }
		public static bool GetKeyDown(string name) { return pressedThisFrame.Contains(name); }
		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return pressedThisFrame.Contains(buttonName); }
	}
}
