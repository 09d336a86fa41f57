// Stands in for NGUI's UICamera: the UI camera and the touch being handled; Tap, Press and Drag let the host touch objects.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		// Screen position, and how far the touch has moved since it went down
		public Vector2 pos;
		public Vector2 totalDelta;
	}

	// The touch whose messages are being sent, null between touches
	public static MouseOrTouch currentTouch;
	public static Camera mainCamera;
	// Touches down now
	public static int touchCount;
	// Gets the touches that hit no widget
	public static GameObject fallThrough;

	void Awake()
	{
		mainCamera = GetComponent<Camera>();
	}

	// A touch that goes down on go and comes up without moving: OnPress(true), OnPress(false), OnClick
	public static void Tap(GameObject go)
	{
		currentTouch = new MouseOrTouch();
		touchCount = 1;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		touchCount = 0;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		currentTouch = null;
	}

	// A touch that goes down on go (on fallThrough when go is null) and stays down, or comes up again: OnPress
	public static void Press(GameObject go, bool isPressed)
	{
		currentTouch = new MouseOrTouch();
		touchCount = isPressed ? 1 : 0;
		((go != null) ? go : fallThrough).SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
		currentTouch = null;
	}

	// A touch that goes down on go (on fallThrough when go is null) at screen point from, moves to to in
	// four OnDrag steps and comes up there
	public static void Drag(GameObject go, Vector2 from, Vector2 to)
	{
		GameObject target = (go != null) ? go : fallThrough;
		Vector2 step = (to - from) / 4f;
		currentTouch = new MouseOrTouch { pos = from };
		touchCount = 1;
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		for (int i = 0; i < 4; i++)
		{
			currentTouch.pos += step;
			currentTouch.totalDelta += step;
			target.SendMessage("OnDrag", step, SendMessageOptions.DontRequireReceiver);
		}
		touchCount = 0;
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		currentTouch = null;
	}
}
