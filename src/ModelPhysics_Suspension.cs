using UnityEngine;

// Modifies the suspension of the physics model based on ground forces
public class ModelPhysics_Suspension : ModelPhysics {

	// Variables
	[Header("Suspension")]
	public string suspensionContactNode = "front_contact";		// Node to base the collision checks off
	public FloatRange suspensionRange = new FloatRange(-0.15f, 0.15f);
	public float suspensionFilter = 10f;

	public string suspensionAnimNode = "front_suspension";
	public Vector3 suspensionAnimLocalDir = Vector3.back;		// Direction in the node local axes to apply the suspension displacement to

	// Accessors
	public override bool IsOnGround {
		get { return m_isOnGround; }
	}

	// Members
	Transform m_contactTransform = null;
	Transform m_suspensionAnimTransform = null;
	Vector3 m_suspensionAnimInitialLocalPos = Vector3.zero;

	float m_suspensionDistance = 0f;
	bool m_isOnGround = false;

	// Overrides
	protected override bool FindNodeTransforms() {
		m_contactTransform = ModelMesh.FindNode(suspensionContactNode, true);
		m_suspensionAnimTransform = ModelMesh.FindNode(suspensionAnimNode, true);

		// Both nodes are required. Either one missing makes this return false.
		return m_contactTransform && m_suspensionAnimTransform;
	}

	protected override void CacheInitialTransformStates() {
		// Rest position. Each frame's displacement is added to it instead of to the current
		// position.
		m_suspensionAnimInitialLocalPos = m_suspensionAnimTransform.localPosition;
	}

	protected override void InitialiseVariables() {
		m_suspensionDistance = 0f;
	}

	protected override void UpdateTransforms(float deltaTime) {
		// Before the engine starts, the node keeps its last position and m_isOnGround is not
		// updated.
		if (IsEngineStarted) {
			// Do raycasts to work out the ground height
			float groundDistance = suspensionRange.max;
			Vector2 normal = Vector2.up;
			// The ground flag is taken straight from the query result, so it can change every
			// frame.
			m_isOnGround = GetGroundDistanceAndNormal(m_contactTransform.position, m_contactTransform.forward, suspensionRange, ref groundDistance, ref normal);

			// Increases are eased and decreases apply at once. With filter 10 at 60 fps, each
			// frame closes about 17% of the gap. Frames over 0.1 s reach the target at once.
			if (groundDistance > m_suspensionDistance) {
				// Going up
				m_suspensionDistance = Mathf.Lerp(m_suspensionDistance, groundDistance, suspensionFilter * deltaTime);
			} else {
				// Going down
				m_suspensionDistance = groundDistance;
			}

			// Assign to the visual transforms
			m_suspensionAnimTransform.localPosition = m_suspensionAnimInitialLocalPos + suspensionAnimLocalDir * m_suspensionDistance;
		}
	}

	private void OnDrawGizmosSelected() {
		if (ModelIsValid) {
			Gizmos.color = Color.white;
			Gizmos.DrawLine(m_contactTransform.position + m_suspensionAnimTransform.forward * suspensionRange.min, m_contactTransform.position + m_suspensionAnimTransform.forward * suspensionRange.max);
		}
	}
}
