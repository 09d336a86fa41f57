/*
 * Drives a tornado hazard that moves along the ground, sets its speed from the player's x
 * distance, and catches destroyable objects. Update runs in a fixed order: staged speed growth
 * from mission distance, smoothed speed, movement and cone height, destruction, whirl spawning,
 * spine sampling, audio and wind particles. Free destroyables within shake range get a
 * TornadoShake that wobbles them. Once inside the capture box they become TornadoDebris, which
 * spiral up around the cone's spine and are flung toward the camera. The tornado owns both lists
 * and drops entries whose Update returns false; FixedUpdate pushes actors behind it sideways.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One captured object's flight: it spirals up around the cone's spine until it reaches launch
/// height at the launch angle, then flies in a straight line until it passes the camera plane.
/// </summary>
[System.Serializable]
public class TornadoDebris
{
	/// <summary>
	/// Starts the debris on the side of the axis it was caught from: a target right of the tornado
	/// begins at angle 0, one left of it at PI. The radius is never below destroyDistanceTolerance,
	/// so no piece starts on the axis itself. Each piece draws its own random speeds from the
	/// tornado's ranges, so pieces spiral differently.
	/// </summary>
	public TornadoDebris(ThreatDestroyable destroyable, Tornado tornado)
	{
		m_destroyable	= destroyable;
		// Moves the destroyable's target transform when one is assigned, otherwise its own
		// transform.
		m_target		= destroyable.target ? destroyable.target : destroyable.transform;
		m_tornado	= tornado;

		// Only x and y relative to the tornado base matter here; the conversion to Vector2 drops
		// z.
		Vector2 localPosition	= m_target.position - tornado.transform.position;
		if (localPosition.x > 0)
		{
			m_liftAxisRadius	= Mathf.Max(localPosition.x, tornado.destroyDistanceTolerance);
			m_liftAxisAngleRad	= 0;
		}
		else
		{
			m_liftAxisRadius	= Mathf.Max(-localPosition.x, tornado.destroyDistanceTolerance);
			m_liftAxisAngleRad	= Mathf.PI;
		}
		m_liftAxisRadiusSpeed		= tornado.liftAxisRadiusSpeed.GetRandomValue();
		m_liftVerticalOffset		= localPosition.y;
		m_liftVerticalSpeed			= tornado.liftVerticalSpeedRange.GetRandomValue();
		// The range is in degrees per second; all spiral angles are kept in radians.
		m_liftAxisAngularSpeedRad	= tornado.liftAxisAngularSpeedRange.GetRandomValue() * Mathf.Deg2Rad;
		m_liftSelfAngularVelocity	= tornado.liftSelfAngularVelocityRange.GetRandomValue();
	}

	public ThreatDestroyable Target
	{
		get { return m_destroyable; }
	}

	/// <summary>
	/// Advances the piece by one frame. Returns false once it should leave the tornado's list: when
	/// its object was deactivated, or after it was despawned behind the camera.
	/// </summary>
	public bool Update()
	{
		if (!m_target.gameObject.activeSelf)
			return false;

		Vector3 tornadoPosition = m_tornado.cone.transform.position;
		Vector3 currentLocalPosition = m_target.position;
		Vector3 targetLocalPosition = currentLocalPosition;

		if (!m_hasLaunched)
		{
			m_liftVerticalOffset += m_liftVerticalSpeed * Time.deltaTime;

			// The height eases toward the cone base plus the rising offset instead of jumping
			// there, so a piece caught low climbs smoothly; with a filter of 5 at 60 fps, about 8%
			// of the remaining gap closes per frame.
			targetLocalPosition.y = Mathf.Lerp(targetLocalPosition.y, tornadoPosition.y + m_liftVerticalOffset, m_tornado.liftVerticalAlignmentFilter * Time.deltaTime);

			m_liftAxisRadius	+= m_liftAxisRadiusSpeed * Time.deltaTime;
			m_liftAxisAngleRad	+= m_liftAxisAngularSpeedRad * Time.deltaTime;
			// The orbit centre follows the spine at the piece's height, so debris bends with the
			// cone.
			Vector3 axisPosition	= m_tornado.GetSpineIntersectPosition(targetLocalPosition.y);
			targetLocalPosition.x	= axisPosition.x + Mathf.Cos(m_liftAxisAngleRad) * m_liftAxisRadius;
			targetLocalPosition.z	= axisPosition.z + Mathf.Sin(m_liftAxisAngleRad) * m_liftAxisRadius;

			// Launch needs the offset above ConeHeight plus launchConeHeightRatio, and the orbit
			// angle inside liftLaunchAxisAngle. The angle is first wrapped into 0 to 360 by 180 +
			// DeltaAngle(180, deg): 7 rad is 401°, DeltaAngle gives -139, so the checked angle is
			// 41°, outside the default 160 to 200.
			if (m_liftVerticalOffset > m_tornado.ConeHeight + m_tornado.launchConeHeightRatio && m_tornado.liftLaunchAxisAngle.IsInRange(180 + Mathf.DeltaAngle(180, m_liftAxisAngleRad * Mathf.Rad2Deg)))
			{
				// Tangential speed is angular speed times radius. The velocity below is the
				// derivative of (cos, sin) times radius, so the piece leaves along the orbit
				// tangent while keeping its climb rate: at 180° with a positive angular speed it
				// moves toward negative z.
				float speed			= m_liftAxisAngularSpeedRad * m_liftAxisRadius;
				m_launchVelocity	= new Vector3(-Mathf.Sin(m_liftAxisAngleRad) * speed, m_liftVerticalSpeed, Mathf.Cos(m_liftAxisAngleRad) * speed);

				// Doubles the tumble once at launch; the flag keeps this from repeating.
				m_liftSelfAngularVelocity *= 2;
				m_hasLaunched = true;
			}
		}
		else
		{
			targetLocalPosition += m_launchVelocity * Time.deltaTime;

			// Despawns once the piece is at or past launchDespawnCameraOffsetZ relative to the
			// camera's z.
			if (targetLocalPosition.z <= MainCamera.Instance.transform.position.z + m_tornado.launchDespawnCameraOffsetZ)
			{
				m_destroyable.Despawn();
				return false;
			}
		}

		m_target.position	= targetLocalPosition;
		// Rotation is multiplied onto the current one, so the piece keeps tumbling at this angular
		// velocity in degrees per second.
		m_target.rotation	*= Quaternion.Euler(m_liftSelfAngularVelocity * Time.deltaTime);

		return true;
	}

	private ThreatDestroyable	m_destroyable;
	private Transform			m_target;
	private Tornado				m_tornado;

	private float				m_liftAxisRadius;
	private float				m_liftAxisRadiusSpeed;
	private float				m_liftAxisAngleRad;
	private float				m_liftAxisAngularSpeedRad;
	private float				m_liftVerticalOffset;
	private float				m_liftVerticalSpeed;
	private Vector3				m_liftSelfAngularVelocity;

	private bool				m_hasLaunched;
	private Vector3				m_launchVelocity;
}

/// <summary>
/// Wobbles one nearby destroyable. Every shakePeriod it picks a new random rotation around the
/// object's original rotation, scaled by how close the object is to the tornado, and eases toward
/// it.
/// </summary>
[System.Serializable]
public class TornadoShake
{
	public TornadoShake(ThreatDestroyable destroyable, Tornado tornado)
	{
		m_destroyable	= destroyable;
		m_target		= destroyable.target ? destroyable.target : destroyable.transform;
		m_tornado		= tornado;

		// The original rotation is kept so each new target is built from it rather than from the
		// last shake, and the wobble cannot drift.
		m_initialRotation	= m_target.rotation;
		m_lastRotation		= m_initialRotation;
		m_targetRotation	= m_initialRotation;
		// A zero timer makes the first Update choose a target at once.
		m_shakeTimer		= 0;
	}

	public ThreatDestroyable Target
	{
		get { return m_destroyable; }
	}

	public bool Update()
	{
		if (!m_target.gameObject.activeSelf)
			return false;

		m_shakeTimer -= Time.deltaTime;
		if (m_shakeTimer <= 0)
		{
			// Snapping to the previous target first makes each ease start exactly where the last
			// one was meant to end.
			m_target.rotation	= m_targetRotation;
			m_lastRotation		= m_targetRotation;

			float tornadoX	= m_target.position.x - m_tornado.transform.position.x;
			// Strength falls from 1 at destroyDistanceTolerance to 0 at shakeDistanceStart: with 2
			// and 10, an object 6 units ahead gets 1 - 4/8 = 0.5. Objects closer than the
			// tolerance get more than 1.
			float ratio		= 1 - (tornadoX - m_tornado.destroyDistanceTolerance) / (m_tornado.shakeDistanceStart - m_tornado.destroyDistanceTolerance);

			m_targetRotation	= Quaternion.Euler(m_tornado.shakeRotation.GetRandomValue() * ratio) * m_initialRotation;
			m_shakeTimer		= m_tornado.shakePeriod;
		}
		else
		{
			GoTweenUtils.EaseFunc	easeFunc	= GoTweenUtils.easeFunctionForType(m_tornado.shakeEaseType);
			// Elapsed time within the period is fed through the chosen ease with start 0 and
			// change 1, giving 0 at the period's start and 1 at its end.
			float					progress	= easeFunc(m_tornado.shakePeriod - m_shakeTimer, 0, 1, m_tornado.shakePeriod);

			m_target.rotation	= Quaternion.Slerp(m_lastRotation, m_targetRotation, progress);
		}

		return true;
	}

	private ThreatDestroyable	m_destroyable;
	private Transform			m_target;
	private Tornado				m_tornado;

	private Quaternion			m_initialRotation;
	private Quaternion			m_lastRotation;
	private Quaternion			m_targetRotation;
	private float				m_shakeTimer;
}

public class Tornado : Threat
{
	[System.Serializable]
	public class SpineNode
	{
		public Vector3	position;
		public float	size;
	}

	/// <summary>
	/// One stage of speed growth: over distance units of mission progress, farSpeed and closeSpeed
	/// rise linearly by the given increases. Stages apply one after another.
	/// </summary>
	[System.Serializable]
	public class DistanceModifier
	{
		public float distance				= 5000;
		public float farSpeedIncrease		= 5;
		public float closeSpeedIncrease		= 5;
	}

	/// <summary>
	/// Assigned in Awake, so the tornado that awakes last overwrites it.
	/// </summary>
	public static Tornado	Instance;

	public float			speedFilter				= 5;
	/// <summary>
	/// closeSpeed and farSpeed are overwritten every frame by UpdateDistanceModifiers; the
	/// inspector values serve only as the base captured in Start.
	/// </summary>
	public float			closeSpeed				= 20;
	public float			closeDistance			= 20;
	public float			farSpeed				= 40;
	public float			farDistance				= 100;
	public float			playerBehindSpeedRatio	= 0.5f;
	public float			caveHelperSpeedRatio	= 0.85f;

	[HeaderAttribute("Movement")]
	public LayerMask		groundLayerMask;
	// Speed acceleration based on distance
	public DistanceModifier[]	distanceModifiers;

	[HeaderAttribute("Shake")]
	public float			shakeDistanceStart			= 10;
	public float			shakeVerticalOffsetMin		= -10;
	public float			shakePeriod					= 0.25f;
	public GoEaseType		shakeEaseType;
	public Vector3Range		shakeRotation;

	[HeaderAttribute("Lift")]
	public FloatRange		liftAxisRadiusSpeed		= new FloatRange(2, 5);
	public FloatRange		liftVerticalSpeedRange		= new FloatRange(5, 10);
	public float			liftVerticalAlignmentFilter = 5;
	public FloatRange		liftAxisAngularSpeedRange	= new FloatRange(360, 720);
	public Vector3Range		liftSelfAngularVelocityRange	= new Vector3Range(new Vector3(30, 30, 0), new Vector3(90, 90, 30));
	public FloatRange		liftLaunchAxisAngle			= new FloatRange(160, 200);

	[HeaderAttribute("Launch")]
	public float			launchConeHeightRatio		= 0.5f;
	public float			launchDespawnCameraOffsetZ	= -2;

	[HeaderAttribute("Destruction")]
	public float			destroyDistanceTolerance	= 2;
	public float			destroyHeightBelowTolerance	= 2;
	public float			destroyHeightAboveTolerance	= 2;

	[HeaderAttribute("Wind")]
	public float			windMinHeightAboveGround	= 1;
	public float			windPushAcceleration		= 50;
	public ParticleSystem	windParticles;

	public float			coneHeightMin			= 20;
	public float			coneHeightDefault		= 25;
	public float			coneHeightMax			= 40;
	public float			coneHeightAcceleration	= 20;
	public float			coneVisualHeight		= 25;
	public float			rotationSpeed			= -180;
	public Vector2			coneTextureSpeed		= new Vector2(-1.5f, -0.5f);
	[HeaderAttribute("Cone")]
	public Transform		cone;

	[HeaderAttribute("Effects")]
	// Use as reference for ground positon from where the tornado rises
	public Transform		coneGroundEffects;
	public SpineNode[]		spineNodes;
	public Renderer			coneRenderer;

	public TornadoWhirl		whirlPrefab;
	public float			whirlIntervalMin			= 0.25f;
	public float			whirlIntervalMax			= 0.5f;

	public	float					ConeHeight					{ get { return m_coneHeight; } }
	private float					m_timeToNextWhirl;
	private List<TornadoWhirl>		m_whirls					= new List<TornadoWhirl>();

	/// <summary>
	/// World positions of spineNodes taken through the cone transform and rebuilt every Update
	/// after destruction. They are all zero until the first Update finishes.
	/// </summary>
	private Vector3[]				m_spineWorldPositions;

	private float					m_currentSpeed;
	private Vector2					m_direction;
	/// <summary>
	/// Index of the stage in progress, plus the mission distance and speeds at which that stage
	/// began.
	/// </summary>
	private int						m_distanceModifierIndex;
	private float					m_previousDistance;
	private float					m_previousCloseSpeed;
	private float					m_previousFarSpeed;

	private bool					m_isOffScreen;

	private float					m_coneHeight;
	private float					m_coneHeightSpeed;

	private float					m_windGroundHeight;

	private	List<TornadoDebris>		m_debrisList				= new List<TornadoDebris>();
	private List<TornadoShake>		m_shakeList					= new List<TornadoShake>();

	public override Vector3 GetCameraTarget()
	{
		return cone.position;
	}

	/// <summary>
	/// Tests an axis-aligned box in x and y around the base. It spans destroyDistanceTolerance on
	/// either side, and from destroyHeightBelowTolerance below the base to
	/// destroyHeightAboveTolerance above the cone top. z is ignored, and points on the edges count
	/// as inside.
	/// </summary>
	public override bool Contains(Vector3 position)
	{
		Vector2 localPosition = (Vector2)(position - transform.position);

		if (localPosition.x > destroyDistanceTolerance || localPosition.x < -destroyDistanceTolerance)
			return false;

		if (localPosition.y < -destroyHeightBelowTolerance || localPosition.y > m_coneHeight + destroyHeightAboveTolerance)
			return false;

		return true;
	}

	/// <summary>
	/// Samples the spine in cone-local space for progress 0 to 1 by interpolating between
	/// neighbouring nodes: with 4 nodes, progress 0.5 maps to 1.5, halfway between nodes 1 and 2.
	/// Progress at or past 1 returns the last node.
	/// </summary>
	public void GetSpineLocalPositionAndSize(float progress, out Vector3 position, out float size)
	{
		float	fullProgress	= progress * (spineNodes.Length - 1);
		int		index			= Mathf.FloorToInt(fullProgress);
		float	ratio			= fullProgress - index;

		if (index >= spineNodes.Length - 1)
		{
			position	= spineNodes[spineNodes.Length - 1].position;
			size		= spineNodes[spineNodes.Length - 1].size;
			return;
		}

		position	= Vector3.Lerp(spineNodes[index].position, spineNodes[index + 1].position, ratio);
		size		= Mathf.Lerp(spineNodes[index].size, spineNodes[index + 1].size, ratio);
	}

	/// <summary>
	/// Finds the spine point at height y, assuming node heights rise along the array. Below the
	/// first node it returns the first node, since the ratio is clamped at 0. Above the last node
	/// it keeps the top node's x and z at the given y.
	/// </summary>
	public Vector3 GetSpineIntersectPosition(float y)
	{
		for (int i = 1; i < m_spineWorldPositions.Length; i++)
		{
			if (y <= m_spineWorldPositions[i].y)
			{
				float ratio = Mathf.Max(0, (y - m_spineWorldPositions[i - 1].y) / (m_spineWorldPositions[i].y - m_spineWorldPositions[i - 1].y));

				return Vector3.Lerp(m_spineWorldPositions[i - 1], m_spineWorldPositions[i], ratio);
			}
		}

		{
			Vector3 position	= m_spineWorldPositions[m_spineWorldPositions.Length - 1];
			position.y			= y;

			return position;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		Instance = this;

		m_spineWorldPositions	= new Vector3[spineNodes.Length];
		m_direction				= Vector2.right;

		m_coneHeight		= coneHeightDefault;
		m_coneHeightSpeed	= 0;

		// The tornado starts at closeSpeed and eases from there.
		m_currentSpeed		= closeSpeed;
	}

	private void Start()
	{
		m_distanceModifierIndex	= 0;
		m_previousDistance		= 0;
		m_previousCloseSpeed	= closeSpeed;
		m_previousFarSpeed		= farSpeed;
	}

	/// <summary>
	/// Turns mission distance into staged speed growth; needs at least one modifier. delta is the
	/// distance covered since the current stage began, and progress is delta over the stage length,
	/// clamped to 0 to 1. Both speeds are the stage's base plus progress times its increases: base
	/// farSpeed 40 with a 5000 stage and increase 5 gives 42.5 at delta 2500.
	/// </summary>
	private void UpdateDistanceModifiers()
	{
		float distance	= Mission.Instance.CurrentDistance;
		float delta		= distance - m_previousDistance;
		if (delta > distanceModifiers[m_distanceModifierIndex].distance)
		{
			if (m_distanceModifierIndex < distanceModifiers.Length - 1)
			{
				DistanceModifier	passedModifier	= distanceModifiers[m_distanceModifierIndex];

				float				remainder		= delta - passedModifier.distance;

				// The new stage starts where the old one ended, so overshoot carries over. At most
				// one stage is passed per frame.
				m_previousDistance		= distance - remainder;
				m_previousFarSpeed		+= passedModifier.farSpeedIncrease;
				m_previousCloseSpeed	+= passedModifier.closeSpeedIncrease;

				m_distanceModifierIndex++;
			}
			else
			{
				// On the last stage progress holds at 1, so the speeds stop rising.
				delta = distanceModifiers[m_distanceModifierIndex].distance;
			}
		}

		DistanceModifier modifier	= distanceModifiers[m_distanceModifierIndex];
		float			progress	= Mathf.Clamp01(delta / modifier.distance);

		farSpeed	= m_previousFarSpeed	+ progress * modifier.farSpeedIncrease;
		closeSpeed	= m_previousCloseSpeed	+ progress * modifier.closeSpeedIncrease;
	}

	/// <summary>
	/// Picks a desired speed from where the player is along x, then eases toward it. A player
	/// behind the tornado gives a reduced closeSpeed, as does a player inside a cave that the
	/// tornado is in or above. Otherwise the speed blends from closeSpeed at closeDistance to
	/// farSpeed at farDistance: 20 and 40 over 20 to 100 give 30 for a player 60 ahead.
	/// </summary>
	private void UpdateCurrentSpeed()
	{
		float desiredSpeed	= m_currentSpeed;

		if (Player.Instance)
		{
			Vector3		playerPosition	= Player.Instance.transform.position;
			float		distance		= playerPosition.x - transform.position.x;
			if (distance < 0)
			{
				desiredSpeed	= closeSpeed * playerBehindSpeedRatio;
			}
			else if (PhysicsManager.Instance.IsPositionInOrAboveCave((int) transform.position.x) && PhysicsManager.Instance.IsPointInCave(playerPosition))
			{
				desiredSpeed	= closeSpeed * caveHelperSpeedRatio;
			}
			else
			{
				float ratio		= Mathf.Clamp01((distance - closeDistance) / (farDistance - closeDistance));
				desiredSpeed	= Mathf.Lerp(closeSpeed, farSpeed, ratio);
			}
		}
		else
		{
			// Without a player the tornado never slows below closeSpeed.
			desiredSpeed		= Mathf.Max(m_currentSpeed, closeSpeed);
		}

		// Lerp clamps its factor, so when speedFilter times deltaTime reaches 1 the speed snaps to
		// the desired value.
		m_currentSpeed = Mathf.Lerp(m_currentSpeed, desiredSpeed, speedFilter * Time.deltaTime);
	}

	private void UpdateMovement()
	{
		Vector2	currentPosition	= transform.position;
		// Gravity is added as gravity times deltaTime to this frame's velocity only, so it pulls
		// the path down without building up across frames.
		Vector2	translation		= (m_direction * m_currentSpeed + Physics2D.gravity * Time.deltaTime) * Time.deltaTime;
		Vector2	targetPosition	= currentPosition + translation;

		float		groundY			= 0;
		Vector2		groundNormal	= Vector2.up;
		bool		hasSurface		= PhysicsManager.Instance.GetDynamicHeightAndNormal(targetPosition.x, groundLayerMask, ref groundY, ref groundNormal);
		if (hasSurface)
		{
			// Below the ground, the base is pushed onto it and the direction is set from the
			// ground normal through GeometryUtils.RotateRight. Above the ground, the direction
			// becomes the actual step, so gravity curves the airborne path.
			if (transform.position.y < groundY)
			{
				targetPosition.y	= groundY;
				m_direction			= GeometryUtils.RotateRight(groundNormal);
			}
			else
			{
				m_direction			= (targetPosition - currentPosition).normalized;
			}
		}
		else
		{
			groundY = transform.position.y;

			// With no ground under the next x, the tornado heads straight at the player and
			// ignores gravity.
			if (Player.Instance)
			{
				Vector3 toPlayer	= Player.Instance.transform.position - transform.position;
				m_direction			= toPlayer.normalized;
				targetPosition		= currentPosition + m_direction * (m_currentSpeed * Time.deltaTime);
			}
		}

		transform.position	= targetPosition;

		// The cone shrinks by as much as the base rises and grows as it falls, so the top holds
		// its height while the base moves: climbing 3 units takes the default 25 to 22.
		float coneHeightDelta	= targetPosition.y - currentPosition.y;
		m_coneHeight			-= coneHeightDelta;
		// At a limit, only speed that pushes back inside the range is kept.
		if (m_coneHeight < coneHeightMin)
		{
			m_coneHeight		= coneHeightMin;
			m_coneHeightSpeed	= Mathf.Max(m_coneHeightSpeed, 0);
		}
		else if (m_coneHeight > coneHeightMax)
		{
			m_coneHeight		= coneHeightMax;
			m_coneHeightSpeed	= Mathf.Min(m_coneHeightSpeed, 0);
		}

		// Speed accelerates toward coneHeightDefault. A negative speed stops once the height is at
		// or below default, and a positive one once it is at or above default; either way the
		// height snaps to default, so it never overshoots.
		if (m_coneHeight > coneHeightDefault)
		{
			m_coneHeightSpeed	-= coneHeightAcceleration * Time.deltaTime;
		}
		else if (m_coneHeight < coneHeightDefault)
		{
			m_coneHeightSpeed	+= coneHeightAcceleration * Time.deltaTime;
		}
		else
		{
			m_coneHeightSpeed	= 0;
		}

		if (m_coneHeightSpeed < 0)
		{
			m_coneHeight += m_coneHeightSpeed * Time.deltaTime;
			if (m_coneHeight <= coneHeightDefault)
			{
				m_coneHeight		= coneHeightDefault;
				m_coneHeightSpeed	= 0;
			}
		}
		else if (m_coneHeightSpeed > 0)
		{
			m_coneHeight += m_coneHeightSpeed * Time.deltaTime;
			if (m_coneHeight >= coneHeightDefault)
			{
				m_coneHeight		= coneHeightDefault;
				m_coneHeightSpeed	= 0;
			}
		}

		cone.position	= transform.position;
		// The mesh is modelled at coneVisualHeight, so the y scale is the ratio: 40 over 25 gives
		// 1.6. The spine nodes follow this scale through the cone transform.
		cone.localScale = new Vector3(1, m_coneHeight / coneVisualHeight, 1);
		coneGroundEffects.position = transform.position;
		cone.localRotation *= Quaternion.Euler(0, rotationSpeed * Time.deltaTime, 0);
	}

	/// <summary>
	/// Does nothing until mission distance is positive. The first pass starts a shake for each
	/// shakable free destroyable less than shakeDistanceStart ahead in x, including those behind,
	/// and stops it once the object is farther. The second pass captures every free destroyable
	/// inside Contains.
	/// </summary>
	private void UpdateDestruction()
	{
		if (Mission.Instance.CurrentDistance <= 0)
			return;

		float tornadoX					= transform.position.x;
		List<ThreatDestroyable> targets	= ThreatDestroyable.FreeInstances;
		for (int i = 0; i < targets.Count; i++)
		{
			ThreatDestroyable target = targets[i];
			if (!target.allowTornadoShake)
				continue;

			float distance	= target.TargetPos.x - tornadoX;

			TornadoShake shake	= null;
			for (int j = 0; j < m_shakeList.Count; j++)
			{
				if (m_shakeList[j].Target == target)
				{
					shake = m_shakeList[j];
					break;
				}
			}

			if (distance < shakeDistanceStart)
			{
				if (shake == null)
				{
					m_shakeList.Add(new TornadoShake(target, this));
				}
			}
			else if (shake != null)
			{
				m_shakeList.Remove(shake);
			}
		}

		// i advances only on a miss, because ContainByThreat is expected to take a captured target
		// out of FreeInstances; otherwise the loop never ends.
		for (int i = 0; i < targets.Count; )
		{
			ThreatDestroyable target = targets[i];
			if (Contains(target.TargetPos))
			{
				target.ContainByThreat(true);

				TornadoShake shake = null;
				for (int j = 0; j < m_shakeList.Count; j++)
				{
					if (m_shakeList[j].Target == target)
					{
						shake = m_shakeList[j];
						break;
					}
				}
				// A captured object stops shaking; it becomes debris only if it allows lifting.
				if (shake != null)
				{
					m_shakeList.Remove(shake);
				}

				if (target.allowTornadoLift)
				{
					TornadoDebris debris = new TornadoDebris(target, this);
					m_debrisList.Add(debris);
				}
			}
			else
			{
				i++;
			}
		}

		// Entries whose Update returns false are removed in place without allocating.
		ListUtils.RemoveAllNoAlloc(m_shakeList, (TornadoShake s) => { return !s.Update(); } );
		ListUtils.RemoveAllNoAlloc(m_debrisList, (TornadoDebris d) => { return !d.Update(); } );
	}

	private void UpdateWhirls()
	{
		m_timeToNextWhirl -= Time.deltaTime;
		if (m_timeToNextWhirl <= 0)
		{
			// Whirls are parented to the cone and animated in LateUpdate; at most one spawns per
			// frame.
			m_whirls.Add(TransformUtils.Instantiate(whirlPrefab, cone));
			m_timeToNextWhirl = Random.Range(whirlIntervalMin, whirlIntervalMax);
		}
	}

	private void UpdateSpineWorldPositions()
	{
		for (int i = 0; i < spineNodes.Length; i++)
		{
			m_spineWorldPositions[i] = cone.TransformPoint(spineNodes[i].position);
		}
	}

	private void UpdateAudio()
	{
		// Fades toward silence while the base is off screen or the game over screen is open, and
		// toward full volume otherwise.
		float goalVolume	= (m_isOffScreen || GUIScreen.Get<GUIScreen_GameOver>().IsOpen) ? 0 : 1;
		GetComponent<AudioSource>().volume = Mathf.Lerp(GetComponent<AudioSource>().volume, goalVolume, 5 * Time.deltaTime);
	}

	private void UpdateWind()
	{
		float windHeight		= 0;

		float groundHeight	= 0;
		// If no ground is found, windHeight stays 0 and emission is turned off.
		if (PhysicsManager.Instance.GetLowestDynamicHeight(transform.position.x, ref groundHeight))
		{
			windHeight = transform.position.y - groundHeight;
		}

		if (windHeight <= windMinHeightAboveGround)
		{
			windParticles.enableEmission	= false;
		}
		else
		{
			windParticles.enableEmission	= true;
			// The particle column is centred halfway down and scaled to the gap, so it spans from
			// the base to the ground: 6 units up gives y -3 and scale 6.
			windParticles.transform.localPosition = new Vector3(0, -windHeight * 0.5f);
			windParticles.transform.localScale = new Vector3(1, windHeight, 1);
		}
	}

	/// <summary>
	/// Pushes every actor left of the base and below the cone top toward positive x. Inside
	/// FixedUpdate, deltaTime is the fixed step, so the push adds windPushAcceleration per second.
	/// </summary>
	private void FixedUpdateWind()
	{
		Vector3	position = transform.position;

		List<Actor> actors = Actor.AllActors;
		Vector2 localPosition;
		for (int i = 0; i < actors.Count; i++)
		{
			Actor actor	= actors[i];
			localPosition	= (Vector2)(actor.transform.position - position);
			if (localPosition.x < 0 && localPosition.y < m_coneHeight)
			{
				actor.Velocity += new Vector2(windPushAcceleration * Time.deltaTime, 0);
			}
		}
	}

	private void Update()
	{
		// A zero deltaTime, as when the game is paused, skips the frame.
		if (Time.deltaTime == 0)
			return;

		UpdateDistanceModifiers();

		UpdateCurrentSpeed();

		UpdateMovement();

		// Destruction runs after movement, so Contains uses this frame's position and cone height.
		// It runs before the spine update, so debris follow last frame's spine.
		UpdateDestruction();

		UpdateWhirls();

		UpdateSpineWorldPositions();

		m_isOffScreen = !CameraUtils.IsPointVisible(transform.position);
		UpdateAudio();

		UpdateWind();
	}

	private void LateUpdate()
	{
		coneRenderer.material.mainTextureOffset += coneTextureSpeed * Time.deltaTime;

		// Whirls that finish their lifetime are returned to the pool and removed. i stays put
		// after a removal so the next whirl is not skipped.
		for (int i = 0; i < m_whirls.Count; )
		{
			if (!m_whirls[i].UpdateAnimation(this))
			{
				Pool.Despawn(m_whirls[i]);
				m_whirls.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}

	private void FixedUpdate()
	{
		FixedUpdateWind();
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawLine(transform.position, transform.position + (Vector3)m_direction * m_currentSpeed);

		if (spineNodes.Length > 0 && cone)
		{
			Gizmos.color = new Color(0, 1, 0, 0.05f);
			Gizmos.matrix = cone.localToWorldMatrix;
			Gizmos.DrawSphere(spineNodes[0].position, spineNodes[0].size);
			for (int i = 1; i < spineNodes.Length; i++)
			{
				Gizmos.DrawLine(spineNodes[i - 1].position, spineNodes[i].position);
				Gizmos.DrawSphere(spineNodes[i].position, spineNodes[i].size);
			}
			// Reset so the red lines below, given in world coordinates, are not transformed by the
			// cone matrix.
			Gizmos.matrix = Matrix4x4.identity;
		}

		if (m_spineWorldPositions != null)
		{
			Gizmos.color = Color.red;
			for (int i = 1; i < m_spineWorldPositions.Length; i++)
			{
				Gizmos.DrawLine(m_spineWorldPositions[i - 1], m_spineWorldPositions[i]);
			}
		}

		Gizmos.color = Color.red;
		Rect bounds = new Rect(transform.position, new Vector2(destroyDistanceTolerance * 2, destroyHeightBelowTolerance * 2));
		bounds.yMax = transform.position.y + m_coneHeight;
		Gizmos.DrawWireCube(bounds.center, bounds.size);
	}
}
