/*
 * Watches a VisibilityMonitor and acts the first time the object becomes visible while its rope
 * hardpoints are not attached as ropeAttachMode requires: it then despawns, destroys, disables or
 * rotates the object. m_isCulled limits this to once per enable. OnEnable re-arms it and
 * subscribes, and OnDisable unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Culls detached ropes
/// </summary>
public class RopeAutoCullDetached : MonoBehaviour
{
	public enum CullMode
	{
		Despawn,
		Destroy,
		Disable,
		Rotate
	}

	public enum RopeAttachMode
	{
		Any,            // Any attachment is fine.
		MasterAndSlave  // Both ends need to be attached.
	}

	public CullMode cullMode = CullMode.Despawn;
	public List<RopeHardpointMaster> ropeMasters = new List<RopeHardpointMaster>();
	public List<RopeHardpointSlave> ropeSlaves = new List<RopeHardpointSlave>();

	public RopeAttachMode ropeAttachMode = RopeAttachMode.Any;
	public Vector3 cullRotation = Vector3.zero;
	public VisibilityMonitor visibilityMonitor;

    private bool m_isCulled;

    private bool IsAttached()
    {
        switch (ropeAttachMode)
        {
            case RopeAttachMode.Any: {
                // With both lists empty, Find returns null for each, so Any reports unattached and
                // the object gets culled.
                return ropeMasters.Find(e => e.IsAttached) != null || ropeSlaves.Find(e => e.IsAttached) != null;
            }
            case RopeAttachMode.MasterAndSlave: {
                // Needs at least one attached master and one attached slave, not all of them.
                return ropeMasters.Find(e => e.IsAttached) != null && ropeSlaves.Find(e => e.IsAttached) != null;
            }
        }
        return false;
    }

	/// <summary>
	/// Called when the visibility monitor reports that the object became visible.
	/// </summary>
	private void OnBecameVisible()
    {
        if (!m_isCulled && !IsAttached())
		{
			m_isCulled = true;

			switch (cullMode)
			{
				case CullMode.Despawn:
					Pool.Despawn(gameObject);
					break;

				case CullMode.Destroy:
					Destroy(gameObject);
					break;

				case CullMode.Disable:
					gameObject.SetActive(false);
					// Slaves are notified after the object is deactivated.
					ropeSlaves.ForEach(e => e.OnBecameVisible());
					break;

				case CullMode.Rotate:
					// Pre-multiplying applies cullRotation in world space on top of the current
					// rotation.
					gameObject.transform.rotation = Quaternion.Euler(cullRotation) * gameObject.transform.rotation;
					break;
			}
		}
    }

	void Awake()
	{
		if (!visibilityMonitor)
		{
			// Falls back to a monitor on the same object.
			visibilityMonitor = GetComponent<VisibilityMonitor>();
		}
	}

    void OnEnable()
    {
        m_isCulled = false;
		if (visibilityMonitor)
        {
            visibilityMonitor.BecameVisible += OnBecameVisible;
        }
    }

    void OnDisable()
    {
		if (visibilityMonitor)
        {
            visibilityMonitor.BecameVisible -= OnBecameVisible;
		}
    }
}
