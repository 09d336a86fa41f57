/*
 * Animates a suspension node's position and a ski node's rotation from a ground probe cast from a
 * contact node. FindNodeTransforms looks up all three nodes, and CacheInitialTransformStates then
 * stores their rest pose, so it depends on that lookup having succeeded. Each UpdateTransforms
 * call, while the engine is started, probes along the contact node's forward within
 * suspensionRange, turns a hit's normal into a ski angle, filters both values and applies them as
 * offsets from the rest pose.
 */
using UnityEngine;

// Similar to ModelPhysics_Wheel, but includes both rotation and translation on the collision object
public class ModelPhysics_Ski : ModelPhysics {

	// Variables
	[Header("Suspension")]
	public string suspensionContactNode = "front_contact";		// Node to base the collision checks off
	public FloatRange suspensionRange = new FloatRange(-0.15f, 0.15f);
	public float suspensionFilter = 10f;

	public string suspensionAnimNode = "front_suspension";
	public Vector3 suspensionAnimLocalDir = Vector3.back;		// Direction in the node local axes to apply the suspension displacement to

	[Header("Ski")]
	public FloatRange skiRotationRange = new FloatRange(-20f, 30f);
	public float skiRotationFilter = 10f;

	public string skiAnimNode = "front_ski";
	public Vector3 skiAnimRotationAxis = Vector3.up;

	// Accessors
	public override bool IsOnGround {
		get { return m_isOnGround; }
	}

	// Members
	Transform m_contactTransform = null;
	Transform m_suspensionAnimTransform = null;
	Vector3 m_suspensionAnimInitialLocalPos = Vector3.zero;

	Transform m_skiAnimTransform = null;
	Quaternion m_skiAnimInitialLocalRot = Quaternion.identity;

	float m_suspensionDistance = 0f;
	float m_skiRotation = 0f;
	bool m_isOnGround = false;

	// Overrides
	protected override bool FindNodeTransforms() {
		m_contactTransform = ModelMesh.FindNode(suspensionContactNode, true);
		m_suspensionAnimTransform = ModelMesh.FindNode(suspensionAnimNode, true);
		m_skiAnimTransform = ModelMesh.FindNode(skiAnimNode, true);

		// Unity's object-to-bool check makes this false if any one of the three nodes was not
		// found.
		return m_contactTransform && m_suspensionAnimTransform && m_skiAnimTransform;
	}

	protected override void CacheInitialTransformStates() {
		m_suspensionAnimInitialLocalPos = m_suspensionAnimTransform.localPosition;
		m_skiAnimInitialLocalRot = m_skiAnimTransform.localRotation;
	}

	protected override void InitialiseVariables() {
		m_suspensionDistance = 0f;
		m_skiRotation = 0f;
	}

	protected override void UpdateTransforms(float deltaTime) {
		if (IsEngineStarted) {
			// Do raycasts to work out the ground height
			float groundDistance = suspensionRange.max;
			float skiRotation = 0f;
			Vector2 normal = Vector2.up;

			// skiRotation is only set on a hit, so while nothing is hit the ski eases back toward
			// its rest angle.
			if (GetGroundDistanceAndNormal(m_contactTransform.position, m_contactTransform.forward, suspensionRange, ref groundDistance, ref normal)) {
				// Work out the ski rotation based on the normal
				Vector3 modelNormal = GetModelDir(normal);
				skiRotation = GeometryUtils.RotationFromUp(modelNormal);
				m_isOnGround = true;
			} else {
				m_isOnGround = false;
			}

			// Extension eases with a Lerp factor of suspensionFilter * deltaTime, e.g. 10 * 0.016
			// = 0.16, so going from 0 to 0.15 moves 0.024 that frame; compression takes effect at
			// once.
			if (groundDistance > m_suspensionDistance) {
				// Going up
				m_suspensionDistance = Mathf.Lerp(m_suspensionDistance, groundDistance, suspensionFilter * deltaTime);
			} else {
				// Going down
				m_suspensionDistance = groundDistance;
			}

			m_skiRotation = Mathf.Lerp(m_skiRotation, skiRotation, skiRotationFilter * deltaTime);

			// Assign to the visual transforms
			m_suspensionAnimTransform.localPosition = m_suspensionAnimInitialLocalPos + suspensionAnimLocalDir * m_suspensionDistance;
			// Both offsets are applied to the cached rest pose rather than the current one, so
			// each frame replaces the last frame's values instead of adding to them.
			m_skiAnimTransform.localRotation = m_skiAnimInitialLocalRot * Quaternion.AngleAxis(m_skiRotation, skiAnimRotationAxis);
		}
	}

	private void OnDrawGizmosSelected() {
		if (ModelIsValid) {
			Gizmos.color = Color.white;
			// Draws the probe span from suspensionRange.min to max, starting at the contact point
			// but along the suspension node's forward.
			Gizmos.DrawLine(m_contactTransform.position + m_suspensionAnimTransform.forward * suspensionRange.min, m_contactTransform.position + m_suspensionAnimTransform.forward * suspensionRange.max);
		}
	}
}
