using System;
using UnityEngine;

/// <summary>
/// Sits on a model mesh's Animator object, where animation events are delivered, and raises them
/// as C# events.
/// </summary>
public class ModelAnimEventHandler : MonoBehaviour
{
	public Action<FootstepType> Footstepped;

	// Called by name from animation events.
	private void FootstepFront() { Footstep(FootstepType.Front); }
	private void FootstepBack() { Footstep(FootstepType.Back); }

	private void Footstep(FootstepType footstepType)
	{
		if (Footstepped != null)
		{
			Footstepped(footstepType);
		}
	}
}
