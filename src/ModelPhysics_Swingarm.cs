/*
 * Pivots a swingarm node so its far end follows a ground probe cast from a contact node. The rest
 * rotation and the pivot-to-contact length are cached once from the found nodes. Each
 * UpdateTransforms call, while the engine is started, probes within suspensionRange, filters the
 * distance, and turns it into an angle about swingarmAnimRotationAxis that is applied on top of
 * the rest rotation.
 */
using UnityEngine;

// Modifies the swingarm suspension of the visual model based on physics forces
public class ModelPhysics_Swingarm : ModelPhysics {

	// Variables
	[Header("Swingarm")]
	public string contactNode = "rear_contact";		// Node to base the collision checks off
	public FloatRange suspensionRange = new FloatRange(-0.25f, 0.25f);
	public float suspensionFilter = 10f;

	public string swingarmAnimNode = "rear_swingarm";
	public Vector3 swingarmAnimRotationAxis = Vector3.back;

	// Accessors
	public override bool IsOnGround {
		get { return m_isOnGround; }
	}

	// Members
	Transform m_contactTransform = null;
	Transform m_swingarmAnimTransform = null;
	Quaternion m_swingarmAnimInitialLocalRot = Quaternion.identity;
	float m_swingarmAnimLength = 0f;

	float m_suspensionDistance = 0f;
	bool m_isOnGround = false;

	// Overrides
	protected override bool FindNodeTransforms() {
		m_contactTransform = ModelMesh.FindNode(contactNode, true);
		m_swingarmAnimTransform = ModelMesh.FindNode(swingarmAnimNode, true);

		return m_contactTransform && m_swingarmAnimTransform;
	}

	protected override void CacheInitialTransformStates() {
		m_swingarmAnimInitialLocalRot = m_swingarmAnimTransform.localRotation;
		// Straight-line world distance from the pivot to the contact at caching time; it is the
		// lever length for the angle worked out in UpdateTransforms.
		m_swingarmAnimLength = Vector3.Distance(m_contactTransform.position, m_swingarmAnimTransform.position);
	}

	protected override void InitialiseVariables() {
		m_suspensionDistance = 0f;
		// Reported as on the ground from the start, until the first update's probe result
		// overwrites it.
		m_isOnGround = true;
	}

	protected override void UpdateTransforms(float deltaTime) {
		if (IsEngineStarted) {
			// Do raycasts to work out the ground height
			float groundDistance = suspensionRange.max;
			Vector2 normal = Vector2.up;
			m_isOnGround = GetGroundDistanceAndNormal(m_contactTransform.position, m_contactTransform.forward, suspensionRange, ref groundDistance, ref normal);

			// Extension eases by suspensionFilter * deltaTime, while compression is taken at once.
			if (groundDistance > m_suspensionDistance) {
				// Going up
				m_suspensionDistance = Mathf.Lerp(m_suspensionDistance, groundDistance, suspensionFilter * deltaTime);
			} else {
				// Going down
				m_suspensionDistance = groundDistance;
			}

			// Work out the angle the swingarm needs to be to reach the new distance
			float swingarmAnimAngle = Mathf.Atan2(m_suspensionDistance, m_swingarmAnimLength) * Mathf.Rad2Deg;
			m_swingarmAnimTransform.localRotation = m_swingarmAnimInitialLocalRot * Quaternion.AngleAxis(swingarmAnimAngle, swingarmAnimRotationAxis);
		}
	}

	private void OnDrawGizmosSelected() {
		if (ModelIsValid) {
			Gizmos.color = Color.white;
			Gizmos.DrawLine(m_contactTransform.position + m_contactTransform.forward * suspensionRange.min, m_contactTransform.position + m_contactTransform.forward * suspensionRange.max);
			Gizmos.color = Color.cyan;
			// The cyan line shows the lever whose length was cached.
			Gizmos.DrawLine(m_swingarmAnimTransform.position, m_contactTransform.position);
		}
	}
}
