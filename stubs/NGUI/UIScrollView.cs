// Stands in for NGUI's UIScrollView: moves its content under the clip region of its panel, kept within the content's bounds.
using System;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	// Content speed in units a second; it dies away when nothing drags
	public Vector3 currentMomentum;
	public bool isDragging;
	public event Action onDragFinished;

	UIPanel m_panel;
	// Content rectangle of the widgets below, in the scroll view's space
	Vector2 m_min;
	Vector2 m_max;
	bool m_boundsValid;
	// Springing back inside the bounds
	bool m_restricting;
	// Moved since the press
	bool m_dragged;

	public UIPanel panel
	{
		get
		{
			if (m_panel == null)
				m_panel = GetComponent<UIPanel>();
			return m_panel;
		}
	}

	public bool shouldMoveHorizontally
	{
		get
		{
			updateBounds();
			return m_max.x - m_min.x > panel.width;
		}
	}

	public bool shouldMoveVertically
	{
		get
		{
			updateBounds();
			return m_max.y - m_min.y > panel.height;
		}
	}

	public void InvalidateBounds()
	{
		m_boundsValid = false;
	}

	// Moves the content by relative; the clip region moves the other way, so it stays put on screen
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
	}

	// Shows the left and top of the content
	public void ResetPosition()
	{
		m_boundsValid = false;
		SetDragAmount(0f, 0f, false);
	}

	// Scrolls to x of the way from the left and y of the way from the top
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		updateBounds();
		Vector2 clip = panel.clipOffset;
		float left = Mathf.Lerp(m_min.x, m_max.x - panel.width, x);
		float top = Mathf.Lerp(m_max.y, m_min.y + panel.height, y);
		MoveRelative(new Vector3(clip.x - left, clip.y + panel.height - top));
	}

	// Brings the clip region back inside the content, at once or springing over the next frames; false when it was inside
	public bool RestrictWithinBounds(bool instant)
	{
		Vector2 offset = constrainOffset();
		if (offset.sqrMagnitude < 0.01f)
			return false;
		if (instant)
		{
			MoveRelative(offset);
			currentMomentum = Vector3.zero;
		}
		else
			m_restricting = true;
		return true;
	}

	// A press from a UIDragScrollView below; the release after a drag springs back inside the bounds
	internal void Press(bool isPressed)
	{
		isDragging = isPressed;
		if (isPressed || !m_dragged)
		{
			m_dragged = false;
			return;
		}
		m_dragged = false;
		RestrictWithinBounds(false);
		if (onDragFinished != null)
			onDragFinished();
	}

	// A drag of screenDelta pixels moves the content along the axes it can move
	internal void Drag(Vector2 screenDelta)
	{
		Vector2 delta = screenDelta * UIRoot.GetPixelSizeAdjustment(gameObject);
		MoveRelative(new Vector3(shouldMoveHorizontally ? delta.x : 0f, shouldMoveVertically ? delta.y : 0f));
		m_dragged = true;
	}

	void updateBounds()
	{
		if (m_boundsValid)
			return;
		m_boundsValid = true;
		m_min = m_max = Vector2.zero;
		bool first = true;
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
		{
			Vector3 centre = transform.InverseTransformPoint(widget.transform.position);
			Vector4 d = widget.drawingDimensions;
			m_min = first ? new Vector2(centre.x + d.x, centre.y + d.y) : new Vector2(Mathf.Min(m_min.x, centre.x + d.x), Mathf.Min(m_min.y, centre.y + d.y));
			m_max = first ? new Vector2(centre.x + d.z, centre.y + d.w) : new Vector2(Mathf.Max(m_max.x, centre.x + d.z), Mathf.Max(m_max.y, centre.y + d.w));
			first = false;
		}
	}

	// How far to move the content to put the clip region inside it (content smaller than the region keeps to its left and top)
	Vector2 constrainOffset()
	{
		updateBounds();
		Vector2 clip = panel.clipOffset;
		float dx = constrain(clip.x, clip.x + panel.width, m_min.x, m_max.x, true);
		float dy = constrain(clip.y, clip.y + panel.height, m_min.y, m_max.y, false);
		return new Vector2(-dx, -dy);
	}

	// The shift of the region [lo, hi] that keeps it within [min, max]
	static float constrain(float lo, float hi, float min, float max, bool keepToMin)
	{
		if (hi - lo >= max - min)
			return keepToMin ? min - lo : max - hi;
		if (lo < min)
			return min - lo;
		if (hi > max)
			return max - hi;
		return 0f;
	}

	void Update()
	{
		float dt = Time.unscaledDeltaTime;
		if (!isDragging && currentMomentum.sqrMagnitude > 0.01f)
		{
			MoveRelative(currentMomentum * dt);
			currentMomentum *= Mathf.Max(0f, 1f - 4f * dt);
			m_restricting = true;
		}
		else
			currentMomentum = Vector3.zero;
		if (m_restricting)
		{
			Vector2 offset = constrainOffset();
			MoveRelative(offset * Mathf.Min(1f, 10f * dt));
			m_restricting = offset.sqrMagnitude >= 0.01f;
		}
	}
}
