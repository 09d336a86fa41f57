using UnityEngine;

// Modifies the rotation of the visual model based on physics forces
public class ModelPhysics_Wheel : ModelPhysics {

	// Variables
	[Header("Wheel")]
	public string node = "front_wheel";				// Wheel transform node used to update rotation
	public float radius = 0.5f;						// Local distance from the wheel's centre to where the wheel contacts the ground
	public Vector3 rotationAxis = Vector3.up;		// Rotation axis in node local space to apply the wheel's rotation
	public float deceleration = 90f;				// Deceleration applied when the wheel isn't in contact with the ground
	public float raycastPadding = 0.25f;			// Padding added to the ray cast distance so the wheel spins more smoothly on slopes etc.

	// Accessors
	public override bool IsOnGround {
		get { return m_isOnGround; }
	}

	// Members
	Transform m_transform = null;
	Quaternion m_initialLocalRot = Quaternion.identity;

	bool m_isOnGround = false;
	Vector3 m_lastGroundPos = Vector3.zero;

	float m_rotation = 0f;								// Current rotation of the wheel in radians
	float m_rotationSpeed = 0f;							// Rotation speed in radians per second

	// Overrides
	protected override bool FindNodeTransforms() {
		m_transform = ModelMesh.FindNode(node, true);
		// The Transform converts to false when the node is missing.
		return m_transform;
	}

	protected override void CacheInitialTransformStates() {
		m_initialLocalRot = m_transform.localRotation;
	}

	protected override void InitialiseVariables() {
		m_isOnGround = false;
		m_rotation = 0f;
		m_rotationSpeed = 0f;
	}

	protected override void UpdateTransforms(float deltaTime) {
		if (IsEngineStarted) {
			// Do a ray cast to work out the ground position
			bool updateRotSpeed = false;
			float groundDistance = 0f;
			Vector2 groundNormal = Vector2.up;
			Vector3 contactDir = -transform.up;		// Use the world coords so the wheel still collides when certain models are flipped (eg your facing backwards on the surf board)
			// The ray length is the radius plus padding, 0.75 with the defaults.
			if(GetGroundDistanceAndNormal(m_transform.position, contactDir, radius + raycastPadding, ref groundDistance, ref groundNormal)) {
				Vector3 groundPos = m_transform.position + contactDir * groundDistance;

				// Speed needs two grounded frames in a row. The first contact only records a
				// position, and a zero deltaTime would divide by zero.
				if(m_isOnGround && deltaTime > float.Epsilon) {
					Vector3 movementDir = (groundPos - m_lastGroundPos) / deltaTime;

					// Project the movement onto the ground tangent to work out the rotation speed
					float tangentSpeed = Vector2.Dot(movementDir, GeometryUtils.RotateRight(groundNormal));
					// Speed is tangent speed divided by radius. Moving 1 unit/s with radius 0.5
					// gives 2 rad/s.
					m_rotationSpeed = tangentSpeed / radius;
					updateRotSpeed = true;
				}

				m_lastGroundPos = groundPos;
				m_isOnGround = true;
			} else {
				m_isOnGround = false;
			}

			// Also taken on the first grounded frame, so the wheel keeps slowing down until a
			// second contact sets a speed.
			if(!updateRotSpeed) {
				// No contact - decelerate to a stop
				if(m_rotationSpeed > 0f) {
					// Steps toward zero without overshooting. At 60 fps, 90 rad/s² removes 1.5
					// rad/s per frame.
					m_rotationSpeed = Mathf.Max(0f, m_rotationSpeed - deceleration * deltaTime);
				} else {
					m_rotationSpeed = Mathf.Min(0f, m_rotationSpeed + deceleration * deltaTime);
				}
			}
		}
	}

	/// <summary>
	/// Spin advances with Time.deltaTime every frame, separately from the deltaTime
	/// UpdateTransforms receives.
	/// </summary>
	protected void Update() {
		if (IsEngineStarted) {
			// Update the node rotation
			m_rotation += m_rotationSpeed * Time.deltaTime;	// In radians
			// Radians are converted to degrees for AngleAxis and applied to the cached rest
			// rotation.
			m_transform.localRotation = m_initialLocalRot * Quaternion.AngleAxis(m_rotation * Mathf.Rad2Deg, rotationAxis);
		}
	}

	private void OnDrawGizmosSelected() {
		if(ModelIsValid) {
			Gizmos.color = Color.white;
			Gizmos.DrawLine(m_transform.position, m_transform.position + transform.up * -(radius + raycastPadding));
		}
	}
}
