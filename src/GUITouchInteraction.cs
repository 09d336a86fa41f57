using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns touches on its collider into two drag values and a pinch zoom. One finger drags, two
/// fingers pinch. Each value is scaled from pixels, kept within its limit and, once released,
/// eases back to its default if returnToDefault is set. Named drag settings swap in other drag
/// values (ApplyDragSettings). Times are real time, so it works while the game is paused.
/// </summary>
public class GUITouchInteraction : MonoBehaviour
{
	[System.Serializable]
	public class Axis
	{
		public float defaultValue;
		public FloatRange limit = new FloatRange(-1000f, 1000f);
		// Change per pixel moved.
		public float scale = 1f;
		public bool returnToDefault;
		public float returnFilter = 8f;
		// How fast Speed dies away after release.
		public float speedFilter = 4f;

		private float m_value;
		private float m_speed;
		private float m_frameDelta;

		/// <summary>
		/// Change per second while dragged; after release it fades, so a flick still shows.
		/// </summary>
		public float Speed
		{
			get { return m_speed; }
		}

		public void Reset(float value)
		{
			m_value = limit.Clamp(value);
			m_speed = 0f;
			m_frameDelta = 0f;
		}

		public void Move(float pixels)
		{
			float value = limit.Clamp(m_value + pixels * scale);
			m_frameDelta += value - m_value;
			m_value = value;
		}

		public void UpdateValue(bool isPressed, float deltaTime)
		{
			if (isPressed)
			{
				m_speed = deltaTime > 0f ? m_frameDelta / deltaTime : 0f;
			}
			else
			{
				m_speed = Mathf.Lerp(m_speed, 0f, speedFilter * deltaTime);
				if (returnToDefault)
				{
					m_value = Mathf.Lerp(m_value, defaultValue, returnFilter * deltaTime);
				}
			}
			m_frameDelta = 0f;
		}

		public static implicit operator float(Axis axis)
		{
			return axis.m_value;
		}
	}

	[System.Serializable]
	public class DragSettings
	{
		public string name;
		public Axis dragX = new Axis();
		public Axis dragY = new Axis();
	}

	public DragSettings drag = new DragSettings();
	public DragSettings[] namedDragSettings = new DragSettings[0];
	public Axis zoom = new Axis();
	// A press lasting this long counts as held.
	public float holdTime = 0.2f;

	private DragSettings m_dragSettings;
	private Dictionary<object, Vector2> m_touches = new Dictionary<object, Vector2>();
	private float m_pressTime;

	public Axis DragX
	{
		get { return DragSettingsInUse.dragX; }
	}

	public Axis DragY
	{
		get { return DragSettingsInUse.dragY; }
	}

	public bool IsPressed { get; set; }

	public bool IsHeld
	{
		get { return IsPressed && Time.realtimeSinceStartup - m_pressTime >= holdTime; }
	}

	/// <summary>
	/// The middle of the fingers down, in screen pixels.
	/// </summary>
	public Vector3 LastTouchCenter { get; private set; }

	private DragSettings DragSettingsInUse
	{
		get { return m_dragSettings != null ? m_dragSettings : drag; }
	}

	/// <summary>
	/// Drags with the named settings from now on; an unknown name goes back to the default drag.
	/// </summary>
	public void ApplyDragSettings(string settingsName)
	{
		m_dragSettings = System.Array.Find(namedDragSettings, s => s.name == settingsName);
	}

	public void ResetDrag(float x, float y)
	{
		DragX.Reset(x);
		DragY.Reset(y);
	}

	public void Reset()
	{
		ResetDrag(DragX.defaultValue, DragY.defaultValue);
		zoom.Reset(zoom.defaultValue);
	}

	private void Awake()
	{
		Reset();
	}

	private void OnDisable()
	{
		m_touches.Clear();
		IsPressed = false;
	}

	private void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			m_touches[UICamera.currentTouch] = UICamera.currentTouch.pos;
			if (!IsPressed)
			{
				m_pressTime = Time.realtimeSinceStartup;
			}
		}
		else
		{
			m_touches.Remove(UICamera.currentTouch);
		}
		IsPressed = m_touches.Count > 0;
		UpdateTouchCenter();
	}

	private void OnDrag(Vector2 delta)
	{
		if (!m_touches.ContainsKey(UICamera.currentTouch))
		{
			return;
		}
		if (m_touches.Count >= 2)
		{
			// Pinch: the spread between the first two fingers changes the zoom.
			float before = FingerSpread();
			m_touches[UICamera.currentTouch] = UICamera.currentTouch.pos;
			zoom.Move(FingerSpread() - before);
		}
		else
		{
			m_touches[UICamera.currentTouch] = UICamera.currentTouch.pos;
			DragX.Move(delta.x);
			DragY.Move(delta.y);
		}
		UpdateTouchCenter();
	}

	private float FingerSpread()
	{
		List<Vector2> positions = new List<Vector2>(m_touches.Values);
		return Vector2.Distance(positions[0], positions[1]);
	}

	private void UpdateTouchCenter()
	{
		if (m_touches.Count == 0)
		{
			return;
		}
		Vector2 sum = Vector2.zero;
		foreach (Vector2 position in m_touches.Values)
		{
			sum += position;
		}
		LastTouchCenter = sum / m_touches.Count;
	}

	private void Update()
	{
		float deltaTime = Time.unscaledDeltaTime;
		DragX.UpdateValue(IsPressed, deltaTime);
		DragY.UpdateValue(IsPressed, deltaTime);
		zoom.UpdateValue(IsPressed, deltaTime);
	}
}
