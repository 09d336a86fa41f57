using UnityEngine;

/// <summary>
/// Holds data about an object that can be drawn along a spline.
/// </summary>
public class SplineObject : MonoBehaviour
{
	#region Serialized Data
	/// <summary>Number of times this object can appear in a spline-draw-cycle.</summary>
	public int occurances = 1;
	/// <summary>Range of horizontal distances between this object and the previous one.</summary>
	public FloatRange separation;
	/// <summary>Whether or not this object should be rotated to match the normal of the spline.</summary>
	public bool matchSplineRotation = true;
	/// <summary>A random rotation applied to this object.</summary>
	public Vector3 randomRotationOffset;
	#endregion

	/// <summary>
	/// Called when this instance is despawned.
	/// </summary>
	public System.Action<SplineObject> Despawned;


	#region Private Methods
	/// <summary>
	/// Lets owners such as the spawner drop their reference. Does nothing when no handler is
	/// attached.
	/// </summary>
	private void OnDespawn()
	{
		if(Despawned != null)
			Despawned(this);
	}
	#endregion
}
