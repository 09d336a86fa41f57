using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rider the local human controls, on the same object as its Actor. Each riding state (skier,
/// a mount, tumbling, frozen, dead) is its own prefab: a change of state replaces the player through
/// PlayerManager, which keeps position and velocity and hands over the attachments the new player
/// accepts. Player.Instance is the current local player.
/// </summary>
[RequireComponent(typeof(Actor))]
public class Player : MonoBehaviour
{
	#region Nested Types
	public enum TrickDirection
	{
		Left,
		Right,
		Up,
		Down
	}

	/// <summary>
	/// One bit per direction: bit (1 << direction).
	/// </summary>
	[Flags]
	public enum TrickDirectionMask
	{
		Left = 1 << (int)TrickDirection.Left,
		Right = 1 << (int)TrickDirection.Right,
		Up = 1 << (int)TrickDirection.Up,
		Down = 1 << (int)TrickDirection.Down,
		Any = Left | Right | Up | Down
	}

	[Serializable]
	public class Trick
	{
		public TrickDirection direction;
		// Animator bool that is true while the trick plays.
		public string animationName;
		public float duration = 0.6f;
		// Time after the start at which a trick shot photo is taken.
		public FloatRange trickShotDelay = new FloatRange(0.2f, 0.4f);
	}
	#endregion

	#region Events
	public static Action<Player> Landed;
	public static Action<Player> LeftGround;
	public static Action<Player> Burned;
	public static Action<Player, Trick> TrickStarted;
	public static Action<Player, Trick, bool> TrickFinished;
	public static Action<Player, Player, Actor, bool> Mounted;
	public static Action<Player, Player> Dismounted;
	public static Action<Player, Player> DamageTaken;
	public static Action<Player, Hazard, bool, bool> HitHazard;
	public static Action<Player, InteractionTrigger> BypassedMount;
	public static Action<Player, Attachment> AttachmentRemoved;
	#endregion

	#region Exposed
	public string category = "skier";
	public CameraSettings cameraSettings;
	public Vector2 lookAtOffset;

	[Header("Riding")]
	public float jumpSpeed = 20f;
	public float airRotationSpeed = 360f;
	public float groundAlignFilter = 10f;
	// Landing (or touching a passable surface) further than this from upright is a crash.
	public float maxLandingAngle = 70f;
	public Trick[] tricks = new Trick[0];
	public List<string> attachmentCategories = new List<string>();

	[Header("State Changes")]
	// Seconds until the player dismounts by itself; 0 keeps it forever.
	public float timeToLive;
	public Player damagePlayer;
	public Player dismountPlayer;
	public GameObject dismountNPC;
	public Player frozenPlayer;
	#endregion

	private Actor m_actor;
	private FlamePowerup m_flamePowerup;
	private List<Attachment> m_attachments = new List<Attachment>();
	private Trick m_trick;
	private float m_trickTimer;
	private float m_lifeTimer;
	private bool m_wasOnGround;
	private bool m_wasLiftHeld;

	#region Properties
	public static Player Instance { get; internal set; }

	public Actor Actor
	{
		get { return m_actor; }
	}

	public string Category
	{
		get { return category; }
	}

	public FlamePowerup FlamePowerup
	{
		get { return m_flamePowerup; }
	}

	public FlamePowerup.Level IgnitionLevel
	{
		get { return m_flamePowerup ? m_flamePowerup.IgnitionLevel : FlamePowerup.Level.None; }
	}

	/// <summary>
	/// Touch input from 0 to 1. A player without control always reads 0.
	/// </summary>
	public float LiftInput
	{
		get { return m_actor.LiftInput; }
		set { m_actor.LiftInput = HasControl ? value : 0f; }
	}

	public Vector3 LookAtPos
	{
		get { return transform.position + (Vector3)lookAtOffset; }
	}

	/// <summary>
	/// Share of the life left, from 1 down to 0; always 1 without a timeToLive.
	/// </summary>
	public float TimeToLiveRatio
	{
		get { return timeToLive > 0f ? Mathf.Clamp01(1f - m_lifeTimer / timeToLive) : 1f; }
	}

	protected virtual bool HasControl
	{
		get { return true; }
	}

	/// <summary>
	/// When false, an ended timeToLive waits.
	/// </summary>
	protected virtual bool CanExpire
	{
		get { return true; }
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// A lit rider, like one that takes no damage, is not caught (a relive mounts the caught rider lit).
	/// </summary>
	public virtual bool CanDieByAvalanche()
	{
		return IgnitionLevel == FlamePowerup.Level.None;
	}

	/// <summary>
	/// Tricks start only in the air, one at a time. Landing before a trick ends is a crash.
	/// </summary>
	public void StartTrick(TrickDirection direction)
	{
		if (!HasControl || m_actor.OnGround || m_trick != null)
		{
			return;
		}

		Trick trick = Array.Find(tricks, t => t.direction == direction);
		if (trick == null)
		{
			return;
		}

		m_trick = trick;
		m_trickTimer = trick.duration;
		SetModelBool(trick.animationName, true);

		if (TrickStarted != null)
		{
			TrickStarted(this, trick);
		}
	}

	public void Ignite(FlamePowerup.Level level)
	{
		if (m_flamePowerup)
		{
			m_flamePowerup.Ignite(level);
		}
	}

	/// <summary>
	/// Replaces this player with playerPrefab. The new velocity is the given one, added to the
	/// current velocity when keepVelocity is set. Igniting lights the new player at least Yellow.
	/// </summary>
	public Player Mount(Player playerPrefab, Vector3 position, Quaternion rotation, bool ignite, Vector3 velocity, Actor sourceActor, bool keepVelocity)
	{
		Vector2 newVelocity = (keepVelocity ? m_actor.Velocity : Vector2.zero) + (Vector2)velocity;
		FlamePowerup.Level level = IgnitionLevel;

		Player player = PlayerManager.ReplacePlayer(this, playerPrefab, position, rotation, newVelocity);
		if (ignite)
		{
			player.Ignite(level > FlamePowerup.Level.Yellow ? level : FlamePowerup.Level.Yellow);
		}

		if (Mounted != null)
		{
			Mounted(this, player, sourceActor, false);
		}
		return player;
	}

	/// <summary>
	/// Leaves the riderless mount (dismountNPC) behind with the current velocity. With spawnRider
	/// the player becomes dismountPlayer; without it the caller replaces the player itself.
	/// </summary>
	public void Dismount(bool spawnRider)
	{
		if (spawnRider && !dismountPlayer)
		{
			return;
		}

		if (dismountNPC)
		{
			Actor npcActor = Pool.Spawn(dismountNPC, transform.position, transform.rotation).GetComponent<Actor>();
			if (npcActor)
			{
				npcActor.Velocity = m_actor.Velocity;
			}
		}

		if (spawnRider)
		{
			Player player = Replace(dismountPlayer);
			if (Dismounted != null)
			{
				Dismounted(this, player);
			}
		}
	}

	/// <summary>
	/// Freezes into frozenPlayer; a player without one is unaffected.
	/// </summary>
	public void Freeze()
	{
		if (frozenPlayer)
		{
			Player player = Replace(frozenPlayer);
			if (DamageTaken != null)
			{
				DamageTaken(this, player);
			}
		}
	}

	/// <summary>
	/// Damage knocks off every attachment and turns the player into damagePlayer. A lit flame, or
	/// no damagePlayer, means no damage. A hazard hit is reported either way. Returns whether
	/// damage was done.
	/// </summary>
	public bool TakeDamage(Hazard hazard = null)
	{
		bool wasPerformingTrick = m_trick != null;
		bool wasDamageDone = damagePlayer && IgnitionLevel == FlamePowerup.Level.None;

		Player player = null;
		if (wasDamageDone)
		{
			new List<Attachment>(m_attachments).ForEach(Detach);
			player = Replace(damagePlayer);
		}

		if (hazard != null && HitHazard != null)
		{
			HitHazard(this, hazard, wasDamageDone, wasPerformingTrick);
		}

		if (wasDamageDone && DamageTaken != null)
		{
			DamageTaken(this, player);
		}
		return wasDamageDone;
	}

	/// <summary>
	/// A passable surface lets the player through where touching it would be a crash.
	/// </summary>
	public bool ShouldPass(PassableCollisionHandler handler, Actor.ContactInfo contactInfo)
	{
		return handler.passOnHardLanding && contactInfo.isGroundContact && IsHardLanding(contactInfo.normal);
	}

	public bool HasAttachment(string attachmentCategory)
	{
		return m_attachments.Exists(a => a.attachmentCategory == attachmentCategory);
	}

	/// <summary>
	/// Spawns the attachment on this player if it takes that category and has none of it yet.
	/// </summary>
	public bool TryAttach(Attachment attachmentPrefab)
	{
		if (!CanAttach(attachmentPrefab))
		{
			return false;
		}

		Attach(Pool.Spawn(attachmentPrefab, transform.position, transform.rotation));
		return true;
	}

	/// <summary>
	/// Moves the attachments next accepts over to it; the rest are removed.
	/// </summary>
	internal void HandOver(Player next)
	{
		foreach (Attachment attachment in new List<Attachment>(m_attachments))
		{
			if (next.CanAttach(attachment))
			{
				m_attachments.Remove(attachment);
				next.Attach(attachment);
			}
			else
			{
				Detach(attachment);
			}
		}
	}
	#endregion

	#region Methods
	private bool CanAttach(Attachment attachment)
	{
		return attachmentCategories.Contains(attachment.attachmentCategory) && !HasAttachment(attachment.attachmentCategory);
	}

	private void Attach(Attachment attachment)
	{
		Transform node = m_actor.model ? m_actor.model.FindNode(attachment.nodeName) : null;
		attachment.transform.parent = node ? node : transform;
		attachment.transform.localPosition = Vector3.zero;
		attachment.transform.localRotation = Quaternion.identity;
		m_attachments.Add(attachment);
	}

	private void Detach(Attachment attachment)
	{
		m_attachments.Remove(attachment);
		if (AttachmentRemoved != null)
		{
			AttachmentRemoved(this, attachment);
		}
		Pool.Despawn(attachment);
	}

	private Player Replace(Player playerPrefab)
	{
		return PlayerManager.ReplacePlayer(this, playerPrefab, transform.position, transform.rotation, m_actor.Velocity);
	}

	private bool IsHardLanding(Vector2 groundNormal)
	{
		return Mathf.Abs(Mathf.DeltaAngle(m_actor.Rotation, GeometryUtils.RotationFromUp(groundNormal))) > maxLandingAngle;
	}

	private void FinishTrick(bool success)
	{
		Trick trick = m_trick;
		m_trick = null;
		SetModelBool(trick.animationName, false);

		if (TrickFinished != null)
		{
			TrickFinished(this, trick, success);
		}
	}

	private void SetModelBool(string parameter, bool value)
	{
		if (m_actor.model && !string.IsNullOrEmpty(parameter))
		{
			m_actor.model.SetBool(parameter, value);
		}
	}

	/// <summary>
	/// Landing with a trick still running, or too far from upright, crashes. Returns true when the
	/// crash replaced this player.
	/// </summary>
	private bool Land()
	{
		bool crashed = m_trick != null || IsHardLanding(m_actor.LastGroundContactNormal);
		if (m_trick != null)
		{
			FinishTrick(false);
		}

		if (Landed != null)
		{
			Landed(this);
		}
		return crashed && TakeDamage();
	}

	/// <summary>
	/// A fresh press on the ground jumps along the player's up axis; otherwise the player leans to
	/// the ground. Holding in the air turns the player backwards (anticlockwise riding right).
	/// </summary>
	private void UpdateRiding(bool onGround, float deltaTime)
	{
		bool isLiftHeld = m_actor.LiftInput > 0f;
		if (onGround)
		{
			if (isLiftHeld && !m_wasLiftHeld)
			{
				Jump();
			}
			else
			{
				m_actor.Rotation = Mathf.LerpAngle(m_actor.Rotation, GeometryUtils.RotationFromUp(m_actor.LastGroundContactNormal), groundAlignFilter * deltaTime);
			}
		}
		else if (isLiftHeld)
		{
			m_actor.Rotation += airRotationSpeed * m_actor.LiftInput * deltaTime;
		}
		m_wasLiftHeld = isLiftHeld;
	}

	private void Jump()
	{
		m_actor.ApplyJumpImpulse((Vector2)transform.up * jumpSpeed * Modifier.JumpScale);

		if (m_actor.model)
		{
			m_actor.model.SendEvents(m_actor.modelEventSettings.jumpEvents);
		}

		if (Actor.ActorJumped != null)
		{
			Actor.ActorJumped(m_actor);
		}
	}

	private void OnActorBurned()
	{
		if (Burned != null)
		{
			Burned(this);
		}
	}

	private void ModifyMaxSpeed(ref float value)
	{
		value *= Modifier.MaxSpeedScale;
	}
	#endregion

	#region Unity Methods
	protected virtual void Awake()
	{
		m_actor = GetComponent<Actor>();
		m_flamePowerup = GetComponentInChildren<FlamePowerup>();
	}

	protected virtual void OnEnable()
	{
		m_trick = null;
		m_lifeTimer = 0f;
		m_wasOnGround = false;
		m_wasLiftHeld = false;

		m_actor.Burned += OnActorBurned;
		m_actor.basePhysics.maxSpeed.addCallback += ModifyMaxSpeed;
	}

	protected virtual void OnDisable()
	{
		m_actor.Burned -= OnActorBurned;
		m_actor.basePhysics.maxSpeed.addCallback -= ModifyMaxSpeed;

		if (m_trick != null)
		{
			FinishTrick(false);
		}

		// Attachments not handed over go back to the pool with their player.
		m_attachments.ForEach(a => Pool.Despawn(a));
		m_attachments.Clear();
	}

	private void FixedUpdate()
	{
		float deltaTime = Time.fixedDeltaTime;

		bool onGround = m_actor.OnGround;
		bool wasOnGround = m_wasOnGround;
		m_wasOnGround = onGround;
		if (onGround && !wasOnGround)
		{
			if (Land())
			{
				return;
			}
		}
		else if (!onGround && wasOnGround && LeftGround != null)
		{
			LeftGround(this);
		}

		if (m_trick != null)
		{
			m_trickTimer -= deltaTime;
			if (m_trickTimer <= 0f)
			{
				FinishTrick(true);
			}
		}

		m_lifeTimer += deltaTime;
		if (timeToLive > 0f && m_lifeTimer >= timeToLive && CanExpire)
		{
			Dismount(true);
			return;
		}

		if (HasControl)
		{
			UpdateRiding(onGround, deltaTime);
		}
	}
	#endregion
}
