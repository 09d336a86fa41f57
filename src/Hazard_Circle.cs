using UnityEngine;

/** A circular hazard area 
 */
public class Hazard_Circle : Hazard
{

	#region MonoBehaviour

	void FixedUpdate()
	{
		
	}
	#endregion

	#region Editor
	void OnDrawGizmos()
	{
		// Draw the bounding area
		
		Gizmos.color = Color.red;
		// The radius is drawn in world units, so the transform scale does not change the circle.
		Gizmos.DrawWireSphere( transform.position, radius );
	}

	#endregion

	#region Public

	public float		radius = 1.0f;
	#endregion

	#region Private
	#endregion 
}
