using UnityEngine;

/**
 * Component that despawns itself when the avalanche reaches it to create
 * some pretty cool chaotic mayhem
 */
public class AvalancheDestroyable : MonoBehaviour 
{
	#region Types

	public enum DestroyMode
	{
		Despawn,		// Despawn this game object
		Disable,		// Just disable the game object
	}

	#endregion

	#region MonoBehaviour

	#endregion

	#region Public

	// The way this object will be destroyed
	public DestroyMode			mode;

	// Positional offset from this components origin
	public Vector3				offset;

	// Particle effect to show when destroyed
	public GameObject			destroyEffect;

	/** Despawn game-object and all children */
	public void Destroy()
	{
		Destroy(transform.position);
	}

	/** Despawn game-object and all children 
	 * At provided position instead of default for effect-sake
	 **/
	public void Destroy( Vector3 position )
	{
		if (destroyEffect)
		{
			// Spawned before removal, while the transform rotation is still available.
			Pool.Spawn(destroyEffect, position, transform.rotation);
		}

		switch (mode)
		{
		case DestroyMode.Despawn:
			Pool.Despawn(gameObject );
			break;

		case DestroyMode.Disable:
			gameObject.SetActive(false);
			break;
		}
	}
	#endregion


	#region Private

	void FixedUpdate()
	{
		Vector3			avalanchePosition;

		// The test point is the offset in local space converted to world space, so it follows
		// rotation and scale.
		avalanchePosition = transform.TransformPoint(offset);
		
		// Check if we've been covered
		if( Threat.Instance != null && Threat.Instance.Contains(avalanchePosition) == true )
		{
			// Passes the covered point so the effect appears where the threat reached, not at the
			// origin.
			Destroy(avalanchePosition);
		}
	}
	#endregion 

}
