using UnityEngine;
using System.Collections.Generic;

public class GUIAutoScroll : MonoBehaviour
{
	public UIScrollView scrollView;
	// Amount of time in seconds after drag stops that auto-scroll begins.
	public float delayAfterDrag = 2.0f;
	// Amount of time in seconds after delay ends for the scroll to reach maxScrollSpeed.
	public float timeToMaxScrollSpeed = 1.0f;
	// Must have same direction mask as scroll view.
	public Vector3 maxScrollSpeed = new Vector3(0.0f, 100.0f, 0.0f);
	// When the drag last finished.
	private float m_lastDraggedTime;

	// Auto scroll uses an internal flag to maintain its state. This allows it to bounce back and forth between the limits of the scroll.
	private bool m_reverseDirection;

	private void OnEnable()
	{
		scrollView.onDragFinished += OnDragged;
		m_reverseDirection = false;
		ResetDelay();
		RecalculateBounds();

		// Bounds are recalculated again after one second, since content may still be laid out
		// after enabling.
		Invoke("RecalculateBounds", 1.0f);
	}

	private void RecalculateBounds()
	{
		scrollView.InvalidateBounds();
	}

	private void OnDisable()
	{
		scrollView.onDragFinished -= OnDragged;
		CancelInvoke("RecalculateBounds");
	}

	public void ResetDelay()
	{
		m_lastDraggedTime = Time.realtimeSinceStartup;
		m_positionHistory.Clear();
	}

	public const float stationaryEpsilonSqr = 0.01f;
	public const int positionHistoryLength = 5;
	List<Vector3> m_positionHistory = new List<Vector3>();

	private void OnDragged()
	{
		ResetDelay();
	}

	private void Update()
	{
		// Checks needed if the autoScroll is used in conjunction with an inventory that is disabled when no items are in it.
		// Since SetEnabled still called on the parent, but not the children, ui scroll view script will fail on update.
		// The following should cover all cases where you want the scroll view to be updating.

		if (((maxScrollSpeed.y != 0.0f) && scrollView.shouldMoveVertically) ||
			((maxScrollSpeed.x != 0.0f) && scrollView.shouldMoveHorizontally))
		{
			float dragDelayElapsed = Time.realtimeSinceStartup - m_lastDraggedTime;

			if (dragDelayElapsed > delayAfterDrag)
			{
				// Stop autoscroll if position changed
				if (((m_positionHistory.Count > 0) &&
					    (m_positionHistory[0] != scrollView.gameObject.transform.localPosition))
				    || ((Mathf.Abs(scrollView.currentMomentum.sqrMagnitude) > 0.1f) || (UICamera.touchCount > 0)))
				{
					ResetDelay();
				}
				else
				{
					// Ramps from 0 to 1; with delay 2 and ramp 1, speed is half of max 2.5 seconds
					// after the drag.
					float dragSpeedPercent = Mathf.Clamp01((dragDelayElapsed - delayAfterDrag) / timeToMaxScrollSpeed);

					float direction = m_reverseDirection ? -1.0f : 1.0f;

					scrollView.MoveRelative(maxScrollSpeed * Time.deltaTime * dragSpeedPercent * direction);
					scrollView.RestrictWithinBounds(true);

					m_positionHistory.Insert(0, scrollView.gameObject.transform.localPosition);

					// The history holds the last five positions; if all stay within 0.1 of the
					// newest, the edge is reached and direction flips.
					if (m_positionHistory.Count > positionHistoryLength)
					{
						m_positionHistory.RemoveAt(m_positionHistory.Count - 1);

						bool positionStationary = m_positionHistory.TrueForAll((Vector3 p) => { return ((p - m_positionHistory[0]).sqrMagnitude < stationaryEpsilonSqr); });

						if (positionStationary)
						{
							m_reverseDirection = !m_reverseDirection;
							ResetDelay();
						}
					}
				}
			}
		}
	}
}
