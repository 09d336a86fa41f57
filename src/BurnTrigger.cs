using UnityEngine;
using System.Collections.Generic;

/** 
 * Place this in region of space to cause temporary or permanent ignite from a [storyline reason]
 * Uses trigger collider - may be implemented as another Collider if necessary for more fine-tuned region detection
 **/
[RequireComponent( typeof(Collider2D) )]
public class BurnTrigger : CollisionHandler
{
	#region Types

	private class CollidingActor
	{
		public float		collisionStartTime;
		public Actor		actor;
		public bool			hasBurned;
	} 

	#endregion

	#region Public

	/** Collision time before burning */
	public float		contactTimeBeforeBurn = 0.05f;
	
	#endregion


	#region MonoBehaviour

	public override void CollisionEnter (Actor actor, Actor.ContactInfo contactInfo)
	{
		base.CollisionEnter (actor, contactInfo);

		// Track collisions and how long we've had contact with the player
		CollidingActor		otherActor;

		otherActor = m_collidingActors.Find( a => a.actor == actor );

		// Ignore if the actor is already tracked
		if( otherActor == null )
		{
			otherActor = new CollidingActor();
			otherActor.collisionStartTime = Time.time;
			otherActor.actor = actor;

			m_collidingActors.Add(otherActor);
		}
	}

	public override void CollisionExit (Actor actor, Actor.ContactInfo contactInfo)
	{
		base.CollisionExit (actor, contactInfo);
		
		// Track collisions and how long we've had contact with the player
		CollidingActor		otherActor;
		
		otherActor = m_collidingActors.Find( a => a.actor == actor );
		
		if( otherActor != null )
		{
			// Leaving before the delay cancels the burn. Entering again starts a fresh countdown.
			m_collidingActors.Remove(otherActor);
		}
	}
	
	#endregion 

	#region Public
	
	/** Fixed update - trigger isn't necessarily attached to the Player per frame! */
	public void FixedUpdate()
	{
		// Check for any actors that have exceeded their collision limit to trigger burning
		float		currentTime;

		currentTime = Time.time;

		// The index only advances when nothing was removed, because RemoveAt shifts the next entry
		// into slot i.
		for( int i = 0; i < m_collidingActors.Count; )
		{
			bool		remove = false;
			
			// Get read of killed/dead/ etc
			if( m_collidingActors[i].actor == null )
			{
				remove = true;
			}

			// Example: contact begins at 2.00 s with a 0.05 s delay, so the burn happens on the
			// first fixed step at or after 2.05 s.
			if( m_collidingActors[i].hasBurned == false && currentTime >= m_collidingActors[i].collisionStartTime + contactTimeBeforeBurn )
			{
				// Burn the actor
				if( m_collidingActors[i].actor )
				{
					m_collidingActors[i].actor.Burn();
				}
				
				m_collidingActors[i].hasBurned = true;
				
				// Dropped once burned, so a continuing contact burns only once until the actor
				// exits and enters again.
				remove = true;
			}
			
			if( remove == true )
			{
				m_collidingActors.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}
	}
	#endregion

	#region Private
	
	List<CollidingActor>			m_collidingActors = new List<CollidingActor>();	
	#endregion 
}
