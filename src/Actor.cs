/*
 * Drives a 2D physics body for a game character: each physics step runs a subclass movement hook
 * and the burn state, then ground suction, custom gravity, pending velocity and rotation changes
 * and a speed cap, then a circle sweep along the velocity and a water-surface check. Each rendered
 * frame then feeds animator parameters, height above ground and voice timers. Controllers never
 * write the Rigidbody2D directly: the Velocity and Rotation setters store the difference from the
 * body's current values, and FixedUpdate applies that difference once and clears it. Unity
 * collision callbacks sort each contact into ground or ceiling, let an optional CollisionHandler
 * on the other collider veto it, and stamp contact times that OnGround, OnCeiling and InWater
 * compare against short grace thresholds. Every enabled actor is kept in a static list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Actor : MonoBehaviour 
{
	#region Exposed Nested Types
	
	[Serializable]
	public class ModelEventSettings
	{
		public ModelMesh.ModelEvent[] jumpEvents;
	}
	
	[Serializable]
	public class BasePhysics
	{
		public LayerMask sweepTestLayerMask;
		public LayerMask groundRaycastLayerMask;
		public Vector2 initialVelocity;
		public ModifiableFloat maxSpeed = 100f;
		public float gravityScale = 1f;
		public float suction;
		/// <summary>
		/// The three contact thresholds are grace windows in seconds: a contact stamped up to this
		/// long ago still counts, so one frame without a contact does not flicker the state.
		/// </summary>
		public float groundContactTimeThreshold = 0.1f;
		public float ceilingContactTimeThreshold = 0.1f;
		public float waterContactTimeThreshold = 0.1f;
		public float laneFilter = 5f;
		public bool collideWithRails = false;
		public List<string> breakOnTouchCategories;
		public float breakOnTouchNormalAngleThreshold = 0;
		public List<string> destroyOnBreakCategories;
	}

	[Serializable]
	public class BurnSettings
	{
		public ModifiableBool immuneToBurn = false;
		public float multiplyVelocityOnBurn = 0.9f;
		public Vector2 launchVelocity = new Vector2(30f, 30f);
		public float extraMaxSpeed = 15f;
		public float burnDuration = 1f;		
	}

	[Serializable]
	public class ActorVOSettings
	{
		public bool enableInitialVO;
		public float initialVODelay;
		public bool enableChatterVO = true;
		public float minTimeBetweenChatterVO = 3f;
		public float maxTimeBetweenChatterVO = 10f;
	}

	/// <summary>
	/// One shared instance (m_contactInfo) is refilled for every contact and passed to events and
	/// handlers, so a listener that keeps the reference will see its fields change on the next
	/// contact.
	/// </summary>
	public class ContactInfo
	{
		public Collider2D collider;
		public CollisionHandler collisionHandler;
		
		public Vector2 position;
		public Vector2 normal;
		/// <summary>
		/// Computed as the negated dot of relative velocity and normal; for relative velocity
		/// (0,-5) and normal (0,1) it is 5.
		/// </summary>
		public float normalSpeed;
		
		public Vector2 relativeVelocity;
		public bool isGroundContact;
		public bool isCeilingContact;
	}
	#endregion
	
	/// <summary>
	/// Size of the circle-cast buffer, so at most this many hits are looked at per sweep.
	/// </summary>
	private const int MaxCollisionSweepResultCount = 4;
	private const int MaxGroundRaycastResultCount = 2;
	/// <summary>
	/// Length of both ground rays, and the height reported when neither ray hits anything.
	/// </summary>
	private const float MaxGroundRaycastDistance = 1000f;

	#region Components
	
	public BasePhysics basePhysics;
	public ModelRenderer model;

	public ModelEventSettings modelEventSettings;
	public List<PhysicsMaterial2D> grindAnimationMaterials;
	public BurnSettings burnSettings;
	public ActorVOSettings voSettings;

	public Action<ContactInfo> Collided;
	public Action<ContactInfo> AbortedCollision;
	public Action Burned;
	public static Action<Actor> ActorJumped;

	private Collider2D m_collider;
	private Rigidbody2D m_rigidbody;
	private ActorEffects m_effects;
	/// <summary>
	/// Distance from the transform pivot down to the collider's bottom, measured once in Awake and
	/// subtracted from ray distances.
	/// </summary>
	private float m_minHeightAboveGround;
	private int m_startingLayer;

	/// <summary>
	/// Filled in OnEnable and emptied in OnDisable, so it holds only enabled actors.
	/// </summary>
	private static List<Actor> s_allActors = new List<Actor>();

	public static List<Actor> AllActors
	{
		get { return Actor.s_allActors; }
	}
	
	public VOSource VO
	{
		// Null when there is no model or the model has no mesh; SendVOEvent then sends nothing.
		get { return (model && model.Mesh) ? model.Mesh.VO : null; }
	}

	public ActorEffects Effects
	{
		get { return m_effects; }
	}

	public bool IsBurning
	{
		// Needs both a running timer and no immunity, so switching immunity on also ends the
		// burning state at once.
		get { return (m_burnTimer > 0 && !burnSettings.immuneToBurn); }
	}
	#endregion
	
	#region Controller Interface
	
	public Vector2 Velocity
	{
		get
		{
			// Includes any change set this step that FixedUpdate has not yet applied, so a read
			// right after a write returns the written value.
			return m_rigidbody.velocity + m_velocityDelta;
		}
		set
		{
			// Stores only the difference: with body velocity (10,0), setting (12,3) stores (2,3),
			// which ApplyVelocityDelta turns into an impulse on the next physics step.
			m_velocityDelta = value - m_rigidbody.velocity;
		}
	}

	public float Rotation
	{
		get
		{
			return m_rigidbody.rotation + m_rotationDelta;
		}
		set
		{
			// Same pending-difference scheme as Velocity; ApplyRotationDelta applies it through
			// MoveRotation.
			m_rotationDelta = value - m_rigidbody.rotation;
		}
	}
	
	public bool OnGround
	{
		get { return (Time.time - m_lastGroundContactTime) <= basePhysics.groundContactTimeThreshold; }
	}

	public bool OnGroundRightNow
	{
		// True only if a ground contact was stamped at the current Time.time value, with no grace
		// window.
		get { return (Time.time - m_lastGroundContactTime) <= 0f; }
	}

	public Vector2 LastGroundContactPosition
	{
		get { return m_lastGroundContactPosition; }
	}

	public Vector2 LastGroundContactNormal
	{
		get{ return m_lastGroundContactNormal; }
	}

	public float LastGroundContactNormalSpeed
	{
		get{ return m_lastGroundContactNormalSpeed; }
	}

	public Collider2D LastGroundContactCollider
	{
		get { return m_lastGroundContactCollider; }
	}
	
	public PhysicsMaterial2D LastGroundContactMaterial
	{
		get { return m_lastGroundContactMaterial; }
	}
	
	public float HeightAboveGround
	{
		get { return m_lastHeightAboveGround; }
	}
	
	public RaycastHit2D LastGroundRaycastResult
	{
		// Slot 0 of the buffer filled by UpdateHeightAboveGround: the downward hit, or the upward
		// hit when the downward cast found nothing.
		get { return m_groundRaycastResults[0]; }
	}
	
	public float MinHeightAboveGround
	{
		get { return m_minHeightAboveGround; }
	}

	public bool OnCeiling
	{
		get { return (Time.time - m_lastCeilingContactTime) <= basePhysics.ceilingContactTimeThreshold; }
	}

	public bool InWater
	{
		get { return (Time.time - m_lastWaterContactTime) <= basePhysics.waterContactTimeThreshold; }
	}

	public Vector2 LastWaterNormal
	{
		get { return m_lastWaterNormal; }
	}

	public float LastWaterDepth
	{
		get { return m_lastWaterDepth; }
	}

	public float HeightAboveWater
	{
		// Positive when the actor is above the surface; after OnEnable it is float.MaxValue until
		// the first water sample.
		get { return -m_lastWaterDepth; }
	}

	public float SubmergeSpeed
	{
		get { return m_submergeSpeed; }
	}

	public bool IsOffScreen
	{
		get { return m_isOffScreen; }
	}

	public float CurrentDrag
	{
		get { return m_rigidbody.drag; }
		set { m_rigidbody.drag = value; }
	}

	public float CurrentGroundSuction
	{
		get { return m_currentGroundSuction; }
		set { m_currentGroundSuction = value; }
	}

	public virtual float LiftInput
	{
		get { return m_liftInput; }
		set { m_liftInput = value; }
	}
	#endregion
	
	#region Public Methods
	public void SendVOEvent(VOEvent ev, VOSource target = null)
	{
		VOSource voSource = VO;
		if (voSource)
		{
			voSource.HandleVOEvent(ev, target);
		}
		else if (model)
		{
		}
	}

	/// <summary>
	/// Adds the impulse through the pending velocity change, so it takes effect on the next physics
	/// step together with any other pending change.
	/// </summary>
	public void ApplyJumpImpulse(Vector2 impulse)
	{
		Velocity += impulse;
		
		if (OnGround)
		{
			// Moving the stamp back by the full threshold makes the grace window count as expired,
			// and m_jumpStartTime below keeps UpdateLastContact from stamping it again for a short
			// time.
			m_lastGroundContactTime = Time.time - basePhysics.groundContactTimeThreshold - Mathf.Epsilon; //< We need to be off of the ground to be able to jump.
		}

		if (InWater)
		{
			m_lastWaterContactTime = Time.time - basePhysics.waterContactTimeThreshold - Mathf.Epsilon; //< We need to be out of the water to be able to jump.
		}
		
		// Zeroing suction keeps ApplyGroundSuction from pulling the actor back toward the ground
		// it is leaving.
		CurrentGroundSuction = 0f;
		m_jumpStartTime = Time.time;
	}
	
	public void ForceInitialFixedUpdate()
	{
		// Runs one full physics-step sequence on demand, so pending values such as the initial
		// velocity set in OnEnable are applied straight away.
		FixedUpdate();
	}
	
	/// <summary>
	/// Makes actor ignore collisions with target collider.
	/// </summary>
	/// <param name="otherCollider">Other collider.</param>
	/// <param name="ignore">If set to <c>true</c> ignore collisions. if set t <c>false</c> stop ignoring collisions.</param>
	public void IgnoreCollision(Collider2D otherCollider, bool ignore = true)
	{
		Physics2D.IgnoreCollision(m_collider, otherCollider, ignore);
	}
	#endregion
	
	#region Methods
	protected virtual void OnCollisionHit(ContactInfo contactInfo)
	{
		// Refreshes the ground or ceiling record first, so the surface effect below can use the
		// new ground contact.
		UpdateLastContact(contactInfo);

		if (m_effects && contactInfo.isGroundContact)
		{
			m_effects.CalculateSurfaceEffect();
		}
	}
	
	protected virtual void OnCollisionAbort(ContactInfo contactInfo)
	{
		// A veto without a handler cannot come from OnCollisionEnter2D or the sweep, but
		// subclasses may call this directly, so the null check stays.
		if (contactInfo.collisionHandler)
		{
			contactInfo.collisionHandler.CollisionIgnore(this, contactInfo);
		}
	}
	
	protected virtual void OnEnterWater(Vector2 waterPosition, Vector2 waterNormal)
	{
	}
	
	public void Burn()
	{
		OnBurn();
	}
	
	protected virtual void OnBurn()
	{
		if (!burnSettings.immuneToBurn)
		{
	    	// The max-speed callback is added only when a new burn starts; a second burn during an
	    	// active one just restarts the timer, so the callback is never added twice.
	    	if (!IsBurning)
	    	{
	    		basePhysics.maxSpeed.addCallback += BurnModifyMaxSpeed;
	    	}
	    	
	    	m_burnTimer = burnSettings.burnDuration;

			Vector2 velocity = Velocity;
			// Each axis is scaled by multiplyVelocityOnBurn but not allowed below the launch
			// velocity: velocity (10,-20) with 0.9 and launch (30,30) becomes (30,30).
			velocity = new Vector2(Mathf.Max(velocity.x * burnSettings.multiplyVelocityOnBurn, burnSettings.launchVelocity.x), 
			                       Mathf.Max(velocity.y * burnSettings.multiplyVelocityOnBurn, burnSettings.launchVelocity.y));
			Velocity = velocity;
			
			if (Effects)
			{
				Effects.SetBurnAmount(1.0f);
			}
			
			SendVOEvent(VOEvent.Burn);
			
			LiftInput = 0;
			// The body is turned to face its direction of travel, and UpdateBurn repeats this
			// every step while the timer runs.
			Rotation = GeometryUtils.RotationFromRight(Velocity);
		}
		
		// Listeners are told even when the actor is immune and nothing else changed.
		if (Burned != null)
		{
			Burned();
		}
	}
	
    private void BurnModifyMaxSpeed(ref float val)
    {
    	// Bonus speed fades with the remaining burn: with burnDuration 1, extraMaxSpeed 15 and 0.5
    	// s left, t is 0.5 and 7.5 is added.
    	float t = Mathf.Clamp01(m_burnTimer / burnSettings.burnDuration);

    	val += burnSettings.extraMaxSpeed * t;
    }
    
	private void UpdateBurn()
	{
		if (IsBurning)
		{
			// Counts down by the fixed step, since it runs from FixedUpdate, and stops at zero.
			m_burnTimer = Mathf.Max(m_burnTimer - Time.fixedDeltaTime, 0f);
			float t = Mathf.Clamp01(m_burnTimer / burnSettings.burnDuration);

			if (m_burnTimer > 0)
			{
				LiftInput = 0f;
				Rotation = GeometryUtils.RotationFromRight(Velocity);
			}
			else
			{
	    		// Removed on the step the timer reaches zero, so the speed bonus ends with the
	    		// burn; the final SetBurnAmount below then gets 0.
	    		basePhysics.maxSpeed.addCallback -= BurnModifyMaxSpeed;
			}
			
			if (Effects)
			{
				Effects.SetBurnAmount(t);
			}
		}
	}
	
	protected virtual void OnUpdateMovement()
	{
		
	}
	
	protected virtual void OnUpdateVisuals()
	{

	}
	
	private bool UpdateContactInfo(Collision2D collision, ContactPoint2D contact)
	{
		// Any normal with an upward component counts as ground; a vertical wall (dot exactly 0) is
		// treated as ceiling.
		if (Vector2.Dot(contact.normal, Vector2.up) > 0f)
		{	
			// A collider first touched from below stays rejected as ground until OnCollisionExit2D
			// removes it, so its top cannot count as ground while contact with it continues.
			if (m_invalidGroundColliders.Contains(contact.collider))
			{
				return false;
			}
			
			m_contactInfo.isGroundContact = true;
			m_contactInfo.isCeilingContact = false;
		}
		else
		{
			m_contactInfo.isGroundContact = false;
			m_contactInfo.isCeilingContact = true;
			
			if (!m_invalidGroundColliders.Contains(contact.collider))
			{
				m_invalidGroundColliders.Add(contact.collider);
			}
		}
		
		m_contactInfo.collider = contact.collider;
		m_contactInfo.collisionHandler = contact.collider.GetComponent<CollisionHandler>();

        m_contactInfo.position = contact.point;
        m_contactInfo.normal = contact.normal;
        m_contactInfo.relativeVelocity = collision.relativeVelocity;
        // Same sign rule as in the sweep: positive when the relative velocity points against the
        // normal.
        m_contactInfo.normalSpeed = -Vector2.Dot(m_contactInfo.relativeVelocity, m_contactInfo.normal);

		return true;
	}
	
	private void OnCollisionEnter2D(Collision2D collision)
	{
		// Each contact point is tested and dispatched on its own, so one collision can raise
		// several events.
		foreach (ContactPoint2D contact in collision.contacts)
		{
			if (UpdateContactInfo(collision, contact))
			{
			    if (m_contactInfo.collisionHandler && !m_contactInfo.collisionHandler.CollisionTest(this, m_contactInfo))
			    {
			    	//HACK: We're aborting the collision manually, so velocity has not been adjusted for it, we'll do that here.
			    	Velocity += m_contactInfo.relativeVelocity;

			    	OnCollisionAbort(m_contactInfo);

			    	if (AbortedCollision != null)
				    {
				    	AbortedCollision(m_contactInfo);
				    }
			    }
			    else
			    {
			    	// Order matters: the actor's own contact record and the Collided event come
			    	// before the other object's CollisionEnter.
			    	OnCollisionHit(m_contactInfo);

				    if (Collided != null)
				    {
				    	Collided(m_contactInfo);
				    }
				    
			    	if (m_contactInfo.collisionHandler)
			    	{
			    		m_contactInfo.collisionHandler.CollisionEnter(this, m_contactInfo);
			    	}
			    }
			}
		}
	}
	
	/// <summary>
	/// Continuing contact refreshes the ground and ceiling stamps that keep OnGround and OnCeiling
	/// true, but raises no Collided event and asks no handler for a veto.
	/// </summary>
	private void OnCollisionStay2D(Collision2D collision)
	{
		foreach (ContactPoint2D contact in collision.contacts)
		{
			if (UpdateContactInfo(collision, contact))
			{
				UpdateLastContact(m_contactInfo);
				
				if (m_contactInfo.collisionHandler)
				{
					m_contactInfo.collisionHandler.CollisionStay(this, m_contactInfo);
				}
			}
		}
	}
	
	private void OnCollisionExit2D(Collision2D collision)
	{
		// Ends any ceiling-based ban on landing on this collider.
		m_invalidGroundColliders.Remove(collision.collider);
		
		foreach (ContactPoint2D contact in collision.contacts)
		{
			m_contactInfo.collider = contact.collider;
			m_contactInfo.collisionHandler = contact.collider.GetComponent<CollisionHandler>();
			// Only collider, handler and normal speed are refreshed; the other fields still hold
			// what the last contact wrote.
			m_contactInfo.normalSpeed = 0;
			
			if (m_contactInfo.collisionHandler)
			{
				m_contactInfo.collisionHandler.CollisionExit(this, m_contactInfo);
			}
		}
	}
	
	private void OnTriggerEnter2D(Collider2D collider)
	{
		CollisionHandlerTrigger trigger = collider.GetComponent<CollisionHandlerTrigger>();
		if (trigger)
		{
			// The trigger component forwards enter and exit to its handler, which need not be on
			// the trigger's own object.
			trigger.handler.TriggerEnter(this);
		}
	}
	
	private void OnTriggerExit2D(Collider2D collider)
	{
		CollisionHandlerTrigger trigger = collider.GetComponent<CollisionHandlerTrigger>();
		if (trigger)
		{
			trigger.handler.TriggerExit(this);
		}
	}
	
	/// <summary>
	/// Returns true only when the ground record was updated.
	/// </summary>
	private bool UpdateLastContact(ContactInfo contactInfo)
	{
		if (contactInfo.isGroundContact)
		{
			// Ground contacts within this many seconds of a jump are ignored, so the surface being
			// left cannot mark the actor as grounded again.
			float ignoreDuration = 0.1f;
			if ((Time.time - m_jumpStartTime) > ignoreDuration)
			{
				m_lastGroundContactTime = Time.time;
				m_lastGroundContactPosition = contactInfo.position;
				m_lastGroundContactNormal = contactInfo.normal;
				m_lastGroundContactNormalSpeed = contactInfo.normalSpeed;				
				m_lastGroundContactMaterial = contactInfo.collider.sharedMaterial;
				m_lastGroundContactCollider = contactInfo.collider;
				
				return true;
			}
		}
		else if (contactInfo.isCeilingContact)
		{
			m_lastCeilingContactTime = Time.time;
		}
		
		return false;
	}

	private void ApplyGroundSuction()
	{
		if (OnGround && m_currentGroundSuction > 0f)
		{
			// Pushes velocity into the last ground normal: with suction 50 and a 0.02 s step,
			// about 1 unit/s is removed along the normal each step.
			Velocity -= m_lastGroundContactNormal * m_currentGroundSuction * Time.deltaTime;
		}
	}

	private void ApplyGravity()
	{
		// Built-in gravity is switched off so gravity is applied only here, scaled by
		// basePhysics.gravityScale. The impulse is multiplied by mass so every actor falls alike.
		m_rigidbody.gravityScale = 0f;
		// An impulse of gravity times scale times step times mass changes velocity by gravity
		// times scale times step.
		m_rigidbody.AddForce(Physics2D.gravity * basePhysics.gravityScale * Time.deltaTime * m_rigidbody.mass, ForceMode2D.Impulse);
	}
	
	private void ApplyVelocityDelta()
	{
		// Multiplying by mass makes the impulse change velocity by exactly the stored delta.
		m_rigidbody.AddForce(m_velocityDelta * m_rigidbody.mass, ForceMode2D.Impulse);
		m_velocityDelta = Vector2.zero;
	}

	private void ApplyRotationDelta()
	{
		m_rigidbody.MoveRotation(m_rigidbody.rotation + m_rotationDelta);
		m_rotationDelta = 0;
	}

	private void ApplySpeedLimit()
	{
		float currentSpeed = m_rigidbody.velocity.magnitude;
		float maxSpeed = (float)basePhysics.maxSpeed;
		if (currentSpeed > maxSpeed)
		{
			float delta = maxSpeed - currentSpeed;			
			// The impulse scales velocity by max/current: at speed 120 with max 100, delta is -20,
			// the factor is -1/6, and 120 minus 20 leaves 100 in the same direction.
			Vector2 dampingForce = m_rigidbody.velocity * (delta / currentSpeed);
			m_rigidbody.AddForce(dampingForce * m_rigidbody.mass, ForceMode2D.Impulse);
		}
	}
	
	private void UpdateLane()
	{
	}
	
	/// <summary>
	/// Calculates the height above ground and stores it in m_lastHeightAboveGround. 
	/// </summary>
	private void UpdateHeightAboveGround()
	{
		// try down
	    int numResults = Physics2D.RaycastNonAlloc(transform.position,
	                                               -Vector2.up,
	                                               m_groundRaycastResults,
	                                               Actor.MaxGroundRaycastDistance,
	                                               basePhysics.groundRaycastLayerMask,
	                                               0f,
	                                               0f);
	    // The down ray passes minDepth and maxDepth of 0, so it only hits colliders at Z depth 0;
	    // the up ray below has no depth filter.
	    if (numResults > 0)
	    {
            // Ray distance is fraction times ray length, minus the pivot-to-bottom offset:
            // fraction 0.005 gives 5, and with offset 1 the height is 4, never below 0.
            m_lastHeightAboveGround = m_groundRaycastResults[0].fraction * MaxGroundRaycastDistance - m_minHeightAboveGround;
	        if (m_lastHeightAboveGround < 0f)
            {
                m_lastHeightAboveGround = 0;
            }
	    }
	    else
	    {
		// else up
		    numResults = Physics2D.RaycastNonAlloc(transform.position,
		                                               Vector2.up,
		                                               m_groundRaycastResults,
		                                               Actor.MaxGroundRaycastDistance,
		                                               basePhysics.groundRaycastLayerMask);

		    // move to collide (inside ground)
		    if (numResults > 0)
		    {
                // Nothing was found below but something was found above, so the actor is moved up
                // to the hit point and then along the reverse of the hit normal by the pivot
                // offset plus 0.1.
                transform.position += Vector3.up*(m_groundRaycastResults[0].fraction * MaxGroundRaycastDistance) + (Vector3)(-m_groundRaycastResults[0].normal*(m_minHeightAboveGround+0.1f));
                m_lastHeightAboveGround = 0;
		    }
		    // max up
		    else
		    {
			    m_lastHeightAboveGround = Actor.MaxGroundRaycastDistance - m_minHeightAboveGround;
		    }				
	    }
	}
	
	/// <summary>
	/// Takes depth and normal from the water's height under the actor (river first, then sea),
	/// and contact while at or below its surface. OnEnterWater is called on the way in.
	/// </summary>
	private void UpdateWaterContact()
	{
		float height = 0f;
		// Without an ocean, or where it reports no height, nothing is stamped, so InWater turns
		// false once the threshold passes.
		if (!Ocean.Instance || !Ocean.Instance.GetHeight(transform.position.x, ref height))
		{
			return;
		}
		// The normal comes from the surface's rise over the next unit; past the end it is flat.
		float nextHeight = height;
		Ocean.Instance.GetHeight(transform.position.x + 1f, ref nextHeight);
		// Built from the height change over one unit: heights 2 then 3 give (-1,1), normalized to
		// about (-0.71,0.71).
		m_lastWaterNormal = new Vector2(height - nextHeight, 1f).normalized;
		// Positive when the actor's pivot is below the surface.
		m_lastWaterDepth = height - transform.position.y;
		if (m_lastWaterDepth >= 0f)
		{
			// Checked before the stamp below, so OnEnterWater fires only on the first step after
			// the grace window has run out.
			if (!InWater)
			{
				OnEnterWater(new Vector2(transform.position.x, height), m_lastWaterNormal);
			}
			m_lastWaterContactTime = Time.time;
		}
	}
	
	private void UpdateVO()
	{
		// Initial VO
		if (voSettings.enableInitialVO && m_initialVOTimer > 0)
		{
			m_initialVOTimer -= Time.deltaTime;
			
			if (m_initialVOTimer <= 0)
			{
				SendVOEvent(VOEvent.Initial);
			}
		}

		
		// Chatter VO
		if (voSettings.enableChatterVO)
		{
			m_chatterVOTimer -= Time.deltaTime;
			
			if (m_chatterVOTimer <= 0)
			{
				SendVOEvent(VOEvent.Chatter);
				// The next interval is drawn from the configured range each time an event is sent.
				m_chatterVOTimer = UnityEngine.Random.Range(voSettings.minTimeBetweenChatterVO, voSettings.maxTimeBetweenChatterVO);
			}
		}
	}

	private void UpdateAnimationParameters()
	{
		if (model)
		{
			model.SetBool("in_water", InWater);
			model.SetBool("on_ground", OnGround);
			model.SetFloat("rotation", transform.eulerAngles.z);
			// Speed relative to the cap: 50 units/s against a max of 100 gives 0.5; a cap near
			// zero gives 0 so there is no division by zero.
			model.SetFloat("speed", (float) basePhysics.maxSpeed > Mathf.Epsilon ? Velocity.magnitude / (float)basePhysics.maxSpeed : 0);
			model.SetBool("grind", OnGround && grindAnimationMaterials.Contains(m_lastGroundContactMaterial));
            float eps = 3f; //< This is so that the water animation won't play if the character is only slightly above the water surface.
			// With ground 10 below and water 2 below, 10 minus 2 is 8, above 3, so it is true;
			// when no water has been sampled, HeightAboveWater is float.MaxValue and this is
			// false.
			model.SetBool("above_water", (HeightAboveGround - HeightAboveWater) > eps);
		}
	}
	
	/// <summary>
	/// Detects and updates the earliest collision for this frame to prevent the actor from going through solids.
	/// </summary>
	private void UpdateCollisionSweep()
	{
		// Set to zero here as well as in ApplyGravity.
		m_rigidbody.gravityScale = 0;
		
		// The buffer exists only when Awake found a non-zero sweep layer mask, so a zero mask
		// turns the sweep off.
		if (m_collisionSweepResults == null)
		{
			return;
		}
		
		Vector2 velocity = m_rigidbody.velocity;
		
		float speed = velocity.magnitude;
		if (speed <= Mathf.Epsilon)
		{
			return;
		}
		
		Vector2 direction = velocity / speed;
		// Looks only as far as the body will move this step at its current speed.
		float maxDistance = speed * Time.deltaTime;
		
		int resultCount = 0;
		
		CircleCollider2D circleCollider = m_collider as CircleCollider2D;
		// Only circle colliders are swept; for any other collider type the count stays 0 and the
		// loop does nothing.
		if (circleCollider)
		{
			resultCount = Physics2D.CircleCastNonAlloc(GetComponent<Rigidbody2D>().position, //< Start position is not the actor transform position, because a collider may have a different position offset.
		                                              circleCollider.radius,
		                                              direction,
		                                              m_collisionSweepResults,
		                                              maxDistance,
		                                              basePhysics.sweepTestLayerMask.value);
		}

		for (int i = 0; i < resultCount; i++)
		{
			RaycastHit2D result = m_collisionSweepResults[i];
			
			// Skips the actor's own collider, triggers and pairs set to ignore each other through
			// IgnoreCollision.
			if (result.collider == m_collider || result.collider.isTrigger || Physics2D.GetIgnoreCollision(GetComponent<Collider2D>(), result.collider))
			{
				continue;
			}
			
			CollisionHandler collisionHandler = result.collider.GetComponent<CollisionHandler>();
			if (collisionHandler)
			{
				m_contactInfo.collider = result.collider;
				m_contactInfo.collisionHandler = collisionHandler;
				// Velocity of this body at the hit point, minus the other body's velocity there
				// when it has a rigidbody.
				m_contactInfo.relativeVelocity = m_rigidbody.GetPointVelocity(result.point);
				if (result.rigidbody)
				{
					m_contactInfo.relativeVelocity -= result.rigidbody.GetPointVelocity(result.point);
				}
				m_contactInfo.position = result.point;
				m_contactInfo.normal = result.normal;
				m_contactInfo.normalSpeed = -Vector2.Dot(m_contactInfo.relativeVelocity, m_contactInfo.normal);
				
			    // Only a veto is acted on here; an accepted hit is left to the normal collision
			    // callbacks.
			    if (!collisionHandler.CollisionTest(this, m_contactInfo))
			    {
			    	OnCollisionAbort(m_contactInfo);

			    	if (AbortedCollision != null)
				    {
				    	AbortedCollision(m_contactInfo);
				    }
				}
			}
		}
	}
	#endregion
	
	#region Unity Methods
	protected virtual void Awake() 
	{
		m_collider = GetComponent<Collider2D>();
		m_rigidbody = GetComponent<Rigidbody2D>();
		m_effects = GetComponent<ActorEffects>();
		
		if (m_collider)
		{
		    // Pivot y 3 with collider bottom 2 gives an offset of 1.
		    m_minHeightAboveGround = transform.position.y - m_collider.bounds.min.y;
		}
		
		// Saved so OnEnable can put the object back on this layer each time it is enabled.
		m_startingLayer = gameObject.layer;
		
		if (basePhysics.sweepTestLayerMask != 0)
		{
			m_collisionSweepResults = new RaycastHit2D[MaxCollisionSweepResultCount];
		}
		
		m_groundRaycastResults = new RaycastHit2D[MaxGroundRaycastResultCount];
	}

	protected virtual void OnEnable()
	{
		m_liftInput = 0;
	
		// float.MinValue makes every grace-window check false until a real contact is stamped.
		m_lastGroundContactTime = float.MinValue;
		m_lastGroundContactPosition = Vector2.zero;
		m_lastGroundContactNormal = Vector2.up;
		m_lastGroundContactMaterial = null;
		
		m_lastHeightAboveGround = 0;
		
		m_lastCeilingContactTime = float.MinValue;

		m_lastWaterContactTime = float.MinValue;
		m_lastWaterNormal = Vector2.up;
		m_lastWaterDepth = float.MinValue;

		m_submergeSpeed = 0f;

		m_burnTimer = 0f;
		m_jumpStartTime = float.MinValue;
		m_isOffScreen = false;
		
		m_initialVOTimer = voSettings.enableInitialVO ? voSettings.initialVODelay : 0f;
		// The initial delay is added so the first chatter comes after the initial event.
		m_chatterVOTimer = UnityEngine.Random.Range(voSettings.minTimeBetweenChatterVO, voSettings.maxTimeBetweenChatterVO) + m_initialVOTimer;
		m_currentGroundSuction = basePhysics.suction;
		
		// Goes through the pending velocity change, so it is applied on the next FixedUpdate or
		// ForceInitialFixedUpdate.
		Velocity = basePhysics.initialVelocity;
		gameObject.layer = m_startingLayer;
		m_rigidbody.simulated = true;
		
		s_allActors.Add(this);
	}
	
	protected virtual void OnDisable()
	{
		s_allActors.Remove(this);
		// Removes the burn bonus in case the actor is disabled mid-burn, since UpdateBurn then no
		// longer runs to remove it.
		basePhysics.maxSpeed.addCallback -= BurnModifyMaxSpeed;
		
		m_invalidGroundColliders.Clear();
	}
	
	private void FixedUpdate()
	{
		// The subclass hook runs first so its Velocity and Rotation writes are applied in this
		// same step; UpdateBurn comes after it so a burn can override lift and rotation.
		OnUpdateMovement();
		
		UpdateBurn();
		
		ApplyGroundSuction();
		ApplyGravity();
		ApplyVelocityDelta();
		ApplyRotationDelta();
		// The cap follows the other velocity changes so it limits their sum.
		ApplySpeedLimit();
		
		UpdateCollisionSweep();
		
		UpdateWaterContact();
		
		m_isOffScreen = !CameraUtils.IsPointVisible(transform.position);
	}

	private void Update()
	{
		// Runs before UpdateHeightAboveGround, so above_water uses the height from the previous
		// frame.
		UpdateAnimationParameters();

		UpdateHeightAboveGround();
		
		UpdateVO();
		
		OnUpdateVisuals();
	}

	protected void OnDrawGizmosSelected()
	{
	}
	#endregion
	
	#region Internal
	/// <summary>
	/// List of colliders that we've touched with ceiling normals.
	/// Used to determine colliders that we cannot land on (if we stick the landing, took off with ground normals).
	/// </summary>
	private List<Collider2D> m_invalidGroundColliders = new List<Collider2D>();

	private float m_liftInput;
	private ContactInfo m_contactInfo = new ContactInfo();

	private Vector2 m_velocityDelta;
	private float m_rotationDelta;

	private float m_lastHeightAboveGround;
	
	private float m_lastGroundContactTime;
	private Vector2 m_lastGroundContactPosition;
	private Vector2 m_lastGroundContactNormal;
	private float m_lastGroundContactNormalSpeed;
	private PhysicsMaterial2D m_lastGroundContactMaterial;
	private Collider2D m_lastGroundContactCollider;
	
	private float m_lastCeilingContactTime;

	private float m_lastWaterContactTime;
	private Vector2 m_lastWaterNormal;
	private float m_lastWaterDepth;
	private float m_submergeSpeed;

	private float m_burnTimer;
	private float m_currentGroundSuction;
	private float m_jumpStartTime;
	private bool m_isOffScreen;
	
	private RaycastHit2D[] m_collisionSweepResults;
	
	private RaycastHit2D[] m_groundRaycastResults;
	
	private float m_initialVOTimer;
	private float m_chatterVOTimer;
	#endregion
}
