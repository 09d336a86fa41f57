using UnityEngine;

/// <summary>
/// Slides its object between hidePos and showPos (local positions) with a GoKit tween. Show and
/// Hide return how long the move takes; the object starts hidden. Times are real time, so
/// transitions run while the game is paused.
/// </summary>
public class GUITransition : MonoBehaviour
{
	public Vector3 hidePos;
	public Vector3 showPos;
	public float showDuration = 0.5f;
	public float hideDuration = 0.5f;
	public GoEaseType showEaseType = GoEaseType.BackOut;
	public GoEaseType hideEaseType = GoEaseType.QuadIn;
	// Shown along with its piece by GUIPiece.Show, and with its screen by GUIScreenManager.
	public bool autoShow = true;

	private bool m_isShowing;
	private float m_endTime;

	public bool IsShowing
	{
		get { return m_isShowing; }
	}

	public bool IsShown
	{
		get { return m_isShowing && !IsTransitioning; }
	}

	public bool IsHidden
	{
		get { return !m_isShowing && !IsTransitioning; }
	}

	public bool IsTransitioning
	{
		get { return Time.realtimeSinceStartup < m_endTime; }
	}

	/// <summary>
	/// Does nothing and returns 0 while already showing.
	/// </summary>
	public float Show()
	{
		if (m_isShowing)
		{
			return 0f;
		}
		m_isShowing = true;
		return MoveTo(showPos, showDuration, showEaseType);
	}

	public float Hide()
	{
		if (!m_isShowing)
		{
			return 0f;
		}
		m_isShowing = false;
		return MoveTo(hidePos, hideDuration, hideEaseType);
	}

	public void SnapShow()
	{
		m_isShowing = true;
		SnapTo(showPos);
	}

	public void SnapHide()
	{
		m_isShowing = false;
		SnapTo(hidePos);
	}

	public void SetVisible(bool isVisible, bool animate = true)
	{
		if (animate)
		{
			if (isVisible)
				Show();
			else
				Hide();
		}
		else if (isVisible)
		{
			SnapShow();
		}
		else
		{
			SnapHide();
		}
	}

	private float MoveTo(Vector3 position, float duration, GoEaseType easeType)
	{
		Go.killAllTweensWithTarget(transform);
		Go.to(transform, duration, new GoTweenConfig().localPosition(position).setEaseType(easeType));
		m_endTime = Time.realtimeSinceStartup + duration;
		return duration;
	}

	private void SnapTo(Vector3 position)
	{
		Go.killAllTweensWithTarget(transform);
		transform.localPosition = position;
		m_endTime = 0f;
	}

	private void Awake()
	{
		// A transition not shown before it wakes starts at its hidden position.
		if (!m_isShowing)
		{
			transform.localPosition = hidePos;
		}
	}
}
