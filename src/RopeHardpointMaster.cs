using UnityEngine;

/// <summary>
/// The right end of a rope. On its first update after being enabled it strings a rope to the nearest
/// available slave to its left whose span is within spanRange and clear of the ground.
/// </summary>
public class RopeHardpointMaster : MonoBehaviour
{
	public Rope ropePrefab;
	public FloatRange spanRange = new FloatRange(10f, 60f);

	private Rope m_rope;
	private bool m_hasSearched;

	public bool IsAttached
	{
		get { return m_rope; }
	}

	private void Attach()
	{
		RopeHardpointSlave closestSlave = null;
		foreach (RopeHardpointSlave slave in RopeHardpointSlave.Available)
		{
			float span = transform.position.x - slave.transform.position.x;
			if (spanRange.IsInRange(span) && (!closestSlave || span < transform.position.x - closestSlave.transform.position.x) && !ropePrefab.WouldCollide(transform.position, slave.transform.position))
			{
				closestSlave = slave;
			}
		}

		if (!closestSlave)
		{
			return;
		}

		// The rope sits at the slave end: its points and weights are measured from there.
		m_rope = Pool.Spawn(ropePrefab, closestSlave.transform.position, Quaternion.identity);
		m_rope.Attach(this, closestSlave);
		if (!closestSlave.IsAttached)
		{
			// The span was too short for a rope to be built.
			Pool.Despawn(m_rope);
			m_rope = null;
		}
	}

	private void OnDisable()
	{
		if (m_rope)
		{
			Pool.Despawn(m_rope);
			m_rope = null;
		}
		m_hasSearched = false;
	}

	/// <summary>
	/// Waits for the first update, so a pooled master has been placed before it searches.
	/// </summary>
	private void Update()
	{
		if (!m_hasSearched)
		{
			m_hasSearched = true;
			Attach();
		}
	}
}
