using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The left end of a rope. While unattached and not yet seen, masters to its right may string a
/// rope to it; once visible it takes no rope, so no rope ever appears on screen.
/// </summary>
public class RopeHardpointSlave : MonoBehaviour
{
	private static List<RopeHardpointSlave> s_available = new List<RopeHardpointSlave>();

	private bool m_isAttached;

	/// <summary>
	/// Slaves that can still take a rope.
	/// </summary>
	public static List<RopeHardpointSlave> Available
	{
		get { return s_available; }
	}

	public bool IsAttached
	{
		get { return m_isAttached; }
	}

	public void OnAttached()
	{
		m_isAttached = true;
		s_available.Remove(this);
	}

	public void OnBecameVisible()
	{
		s_available.Remove(this);
	}

	private void OnEnable()
	{
		m_isAttached = false;
		s_available.Add(this);
	}

	private void OnDisable()
	{
		s_available.Remove(this);
	}
}
