/*
 * Shows the mission's current distance, rewriting both labels only when the integer distance
 * changes, with the singular unit for exactly 1.
 */
using UnityEngine;

public class GUIPiece_GameDistance : GUIPiece
{
	public UILabel distanceText;
	public UILabel unitsText;

	private int m_lastDistance;

	protected override void OnUpdate()
	{
		base.OnUpdate();

		int currentDistance = Mission.Instance.CurrentDistance;
		if (currentDistance != m_lastDistance)
		{
			distanceText.text = currentDistance.ToString("N0");
			unitsText.text = (currentDistance == 1) ? "metre" : "metres";
			m_lastDistance = currentDistance;
		}
	}
}
