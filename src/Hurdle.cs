using UnityEngine;
using System.Collections.Generic;

/** 
 * A hurdle that the player must jump over. Contains two lines because sometimes you have a top and bottom part
 * to the hurdle - one is sufficient for a character respawning under jump range, but two adds extra excitement.
 */
public class Hurdle : MonoBehaviour 
{
	#region Public

	public string		category = string.Empty;

	/// <summary>
	/// Line points are in local space. The default line is 10 units tall at unit scale.
	/// </summary>
	public Vector2 		line1Start = new Vector2( 0, 0 );
	public Vector2 		line1End = new Vector2( 0, 10 );

	public bool			useLine2 = true;
	public Vector2 		line2Start = new Vector2( 10, 0 );
	public Vector2 		line2End = new Vector2( 10, 10 );

	[Tooltip("Enable if this hurdle can dynamically spawn both inside and outside a cave. Ensure that the start points aren't under the terrain")]
	public bool                     checkPlayerIsInsideCave = false;
	public bool						canHurdleMove = false;
	#endregion

	#region MonoBehaviour

	void OnEnable()
	{
		// A registry of enabled hurdles only. Disabled hurdles leave it in OnDisable.
		s_instances.Add(this);

		// Clearing the cache makes a re-enabled hurdle rebuild its points from its current
		// transform and useLine2.
		m_worldPoints = null;
	}

	void OnDisable()
	{
		s_instances.Remove(this);
	}

	// Not optimised for continuous use but fine for editor - don't call every Update!
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;

		Gizmos.DrawLine( transform.TransformPoint(line1Start), transform.TransformPoint(line1End) );

		if( useLine2 == true )
		{
			Gizmos.DrawLine( transform.TransformPoint(line2Start), transform.TransformPoint(line2End) );
		}
   	}
	#endregion

	private static List<Hurdle>		s_instances = new List<Hurdle>();
	public static List<Hurdle>		Instances
	{
		get{ return s_instances; }
	}

	/** Returns the world points of the line.
	 * Note: Lines are static at design time
	 **/
	public Vector3[] GetWorldPoints()
	{
		// Unless canHurdleMove is set, points are computed once and reused, even if the transform
		// moves later.
		bool		recalculate = canHurdleMove;

		if( m_worldPoints == null )
		{
			// Initialise world points of correct size
			m_worldPoints = new Vector3[useLine2 ? 4 : 2];
			recalculate = true;
		}

		// Skip calculation if cached and not moveable will save time
		if (recalculate == true)
		{
			m_worldPoints[0] = transform.TransformPoint(line1Start);
			m_worldPoints[1] = transform.TransformPoint(line1End);

			if( useLine2 == true )
			{
				m_worldPoints[2] = transform.TransformPoint(line2Start);
				m_worldPoints[3] = transform.TransformPoint(line2End);
			}
		}
		// The same cached array is returned on every call, so callers share it.
		return m_worldPoints;
	}
	#region Private

	Vector3[]		m_worldPoints = null;

	/** Indicate to systems that've tracked that the Player's passed this section */
	public bool		HasPlayerPerformedTrick { get; set; }
	#endregion 
}
