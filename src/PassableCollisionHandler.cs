using UnityEngine;

// Collision that passes through a certain amount depending on the speed of the actor
// This allows for posts/rails that can eg. only be side-swiped
public class PassableCollisionHandler : CollisionHandler {

	// Variables
	[Tooltip("Whether this is a rail and can only be collided by a subset of actors")]
	public bool isRail = false;

	[Tooltip("Max speed of the actor along the normal of the collision to collide")]
	public float maxNormalSpeed = 1000f;

	[Tooltip("Max angle from the collision normal to the world up vector to collide. Anything less than 90 will make collisions from below pass through")]
	public float maxNormalAngle = 180f;			// The leniency on the normal angle from the world up vector to collide with this platform, > 90 will make the surf board allow collisions from below

	[Tooltip("Min speed that the actor needs to be moving along the tangent to collide")]
	public float minTangentSpeed = 0f;

	[Tooltip("Optional effect to spawn when an actor passes through")]
	public GameObject passEffect;

	[Tooltip("Orient pass effect to normal, otherwise match direction of actor velocity")]
	public bool rotatePassEffectToNormal = true;

	[Tooltip("Whether the player passes through if it would otherwise be a hard landing (eg. while facing upside-down)")]
	public bool passOnHardLanding = true;

	// Accessors
	protected override bool CreateTriggerOnAwake {
		get { return true; }
	}

	// Overrides
	public override bool CollisionTest(Actor actor, Actor.ContactInfo contactInfo) {
		// Returning false lets the actor pass through. Each check below can only turn a hit into a
		// pass.
		if(contactInfo.normalSpeed > maxNormalSpeed) {
			return false;
		}

		// Rails don't interact with boats
		if(isRail && !actor.basePhysics.collideWithRails) {
			return false;
		}

		// 180 disables the check, because the folded angle lies in 0..180 and can never exceed it.
		if(maxNormalAngle < 180f) {
			// Check the angle between the normal and the actor's local up axis - use atan2 for better range and also to ignore direction
			float normalAngle = Mathf.Abs(GeometryUtils.NormaliseAngle180(Mathf.Atan2(contactInfo.normal.x, contactInfo.normal.y) * Mathf.Rad2Deg + transform.eulerAngles.z));
			// The normal's tilt from up, plus this object's z rotation, folded to 0..180. A normal
			// of (1,0) on an unrotated object gives 90.
			if(normalAngle > maxNormalAngle) {
				return false;
			}
		}

		// Zero skips this check. Only the speed along the surface counts, in either direction.
		if(minTangentSpeed > 0f) {
			// Check the actor's tangent along this platform's normal
			float tangentSpeed = Mathf.Abs(Vector3.Dot(GeometryUtils.RotateRight(contactInfo.normal), contactInfo.relativeVelocity));
			if(tangentSpeed < minTangentSpeed) {
				return false;
			}
		}

		// Check if the player decides to pass through
		Player player = actor.GetComponent<Player>();
		// Even after every other check allows a hit, the player can still choose to pass.
		if(player && player.ShouldPass(this, contactInfo)) {
			return false;
		}

		return true;
	}

	public override void CollisionIgnore(Actor actor, Actor.ContactInfo contactInfo) {
		// Base handling runs first, then the optional effect.
		base.CollisionIgnore(actor, contactInfo);

		// Spawn the pass effect if one's assigned
		if(passEffect) {
			// The effect faces either the contact normal or the actor's relative velocity.
			Quaternion effectRot = rotatePassEffectToNormal ? GeometryUtils.QuaternionFromUp(contactInfo.normal) : GeometryUtils.QuaternionFromUp(contactInfo.relativeVelocity);
			Pool.Spawn(passEffect, contactInfo.position, effectRot);
		}
	}
}
