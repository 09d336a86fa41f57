using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Decides how actors collide with the collider on this object. When CollisionTest refuses a
/// contact, the actor ignores the collider until it leaves the handler's trigger (a box around the
/// collider made by CreateTrigger), or until the handler is disabled. An actor entering the trigger
/// is tested up front, so it can pass before the solver ever touches the collider.
/// </summary>
public class CollisionHandler : MonoBehaviour
{
	private const float TriggerPadding = 1f;

	public string category;

	private Collider2D m_collider;
	private BoxCollider2D m_trigger;
	private List<Actor> m_ignoredActors = new List<Actor>();
	private Actor.ContactInfo m_triggerContactInfo = new Actor.ContactInfo();

	protected virtual bool CreateTriggerOnAwake
	{
		get { return false; }
	}

	/// <summary>
	/// False turns the contact into an abort, and the actor passes.
	/// </summary>
	public virtual bool CollisionTest(Actor actor, Actor.ContactInfo contactInfo)
	{
		return true;
	}

	public virtual void CollisionEnter(Actor actor, Actor.ContactInfo contactInfo)
	{
	}

	public virtual void CollisionStay(Actor actor, Actor.ContactInfo contactInfo)
	{
	}

	public virtual void CollisionExit(Actor actor, Actor.ContactInfo contactInfo)
	{
	}

	public virtual void CollisionIgnore(Actor actor, Actor.ContactInfo contactInfo)
	{
		if (m_collider)
		{
			actor.IgnoreCollision(m_collider, true);
			if (!m_ignoredActors.Contains(actor))
			{
				m_ignoredActors.Add(actor);
			}
		}
	}

	/// <summary>
	/// Tests the entering actor against the surface as if it touched it now: the normal is this
	/// object's up axis and the relative velocity the actor's own.
	/// </summary>
	public void TriggerEnter(Actor actor)
	{
		if (!m_collider)
		{
			return;
		}

		Actor.ContactInfo contactInfo = m_triggerContactInfo;
		contactInfo.collider = m_collider;
		contactInfo.collisionHandler = this;
		contactInfo.position = actor.transform.position;
		contactInfo.normal = transform.up;
		contactInfo.relativeVelocity = actor.Velocity;
		contactInfo.normalSpeed = -Vector2.Dot(contactInfo.relativeVelocity, contactInfo.normal);
		contactInfo.isGroundContact = Vector2.Dot(contactInfo.normal, actor.transform.position - transform.position) > 0f;
		contactInfo.isCeilingContact = !contactInfo.isGroundContact;

		if (!CollisionTest(actor, contactInfo))
		{
			CollisionIgnore(actor, contactInfo);
		}
	}

	public void TriggerExit(Actor actor)
	{
		if (m_ignoredActors.Remove(actor) && actor && m_collider)
		{
			actor.IgnoreCollision(m_collider, false);
		}
	}

	/// <summary>
	/// Makes (or refits) an unrotated trigger box around the collider's current bounds, padded on
	/// every side.
	/// </summary>
	protected void CreateTrigger()
	{
		if (!m_collider)
		{
			return;
		}

		if (!m_trigger)
		{
			GameObject triggerObject = new GameObject(name + " Trigger");
			triggerObject.layer = gameObject.layer;
			triggerObject.transform.parent = transform;
			m_trigger = triggerObject.AddComponent<BoxCollider2D>();
			m_trigger.isTrigger = true;
			triggerObject.AddComponent<CollisionHandlerTrigger>().handler = this;
		}

		Bounds bounds = m_collider.bounds;
		Transform triggerTransform = m_trigger.transform;
		triggerTransform.position = bounds.center;
		triggerTransform.rotation = Quaternion.identity;
		Vector3 scale = triggerTransform.lossyScale;
		m_trigger.size = new Vector2((bounds.size.x + TriggerPadding * 2f) / scale.x, (bounds.size.y + TriggerPadding * 2f) / scale.y);
	}

	protected virtual void Awake()
	{
		m_collider = GetComponent<Collider2D>();
		if (CreateTriggerOnAwake)
		{
			CreateTrigger();
		}
	}

	protected virtual void OnDisable()
	{
		foreach (Actor actor in m_ignoredActors)
		{
			if (actor)
			{
				actor.IgnoreCollision(m_collider, false);
			}
		}
		m_ignoredActors.Clear();
	}
}
