using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object a threat can catch. Enabled ones not yet caught are listed in FreeInstances; the
/// threat moves target (or this transform) once it has them.
/// </summary>
public class ThreatDestroyable : MonoBehaviour
{
	public static List<ThreatDestroyable> FreeInstances = new List<ThreatDestroyable>();

	public Transform target;
	public bool allowTornadoLift = true;
	public bool allowTornadoShake = true;

	public Vector3 TargetPos { get { return target ? target.position : transform.position; } }

	/// <summary>
	/// A contained object belongs to the threat and leaves the free list until it is let go.
	/// </summary>
	public void ContainByThreat(bool isContained)
	{
		FreeInstances.Remove(this);
		if (!isContained)
			FreeInstances.Add(this);
	}

	public void Despawn()
	{
		Pool.Despawn(gameObject);
	}

	void OnEnable()
	{
		FreeInstances.Add(this);
	}

	void OnDisable()
	{
		FreeInstances.Remove(this);
	}
}
