using UnityEngine;

/// <summary>
/// Base for parts of a model mesh (wheels, skis, suspension) that follow the ground under them.
/// The nodes are looked up once; the engine runs only while the mesh belongs to an enabled Actor,
/// so a model shown in the GUI stays in its rest pose.
/// </summary>
public abstract class ModelPhysics : MonoBehaviour
{
	private ModelMesh m_modelMesh;
	private Actor m_actor;
	private bool m_modelIsValid;
	private bool m_hasCachedStates;
	private RaycastHit2D[] m_raycastResults = new RaycastHit2D[1];

	public abstract bool IsOnGround { get; }

	public bool ModelIsValid
	{
		get { return m_modelIsValid; }
	}

	public bool IsEngineStarted
	{
		get { return m_modelIsValid && m_actor && m_actor.isActiveAndEnabled; }
	}

	protected ModelMesh ModelMesh
	{
		get { return m_modelMesh; }
	}

	protected abstract bool FindNodeTransforms();
	protected abstract void CacheInitialTransformStates();
	protected abstract void InitialiseVariables();
	protected abstract void UpdateTransforms(float deltaTime);

	/// <summary>
	/// Casts along direction over range (distances measured from position). On a hit, distance and
	/// normal are set and true is returned; otherwise both are left as they were.
	/// </summary>
	protected bool GetGroundDistanceAndNormal(Vector3 position, Vector3 direction, FloatRange range, ref float distance, ref Vector2 normal)
	{
		if (!Raycast(position + direction * range.min, direction, range.max - range.min))
		{
			return false;
		}
		distance = range.min + m_raycastResults[0].fraction * (range.max - range.min);
		normal = m_raycastResults[0].normal;
		return true;
	}

	protected bool GetGroundDistanceAndNormal(Vector3 position, Vector3 direction, float maxDistance, ref float distance, ref Vector2 normal)
	{
		return GetGroundDistanceAndNormal(position, direction, new FloatRange(0f, maxDistance), ref distance, ref normal);
	}

	/// <summary>
	/// Turns a world direction into the model's local axes.
	/// </summary>
	protected Vector3 GetModelDir(Vector3 worldDir)
	{
		return transform.InverseTransformDirection(worldDir);
	}

	private bool Raycast(Vector2 origin, Vector2 direction, float length)
	{
		return Physics2D.RaycastNonAlloc(origin, direction, m_raycastResults, length, m_actor.basePhysics.groundRaycastLayerMask) > 0;
	}

	private void OnEnable()
	{
		m_modelMesh = GetComponentInParent<ModelMesh>();
		m_actor = GetComponentInParent<Actor>();

		if (!m_hasCachedStates)
		{
			m_modelIsValid = m_modelMesh && FindNodeTransforms();
			if (m_modelIsValid)
			{
				CacheInitialTransformStates();
				m_hasCachedStates = true;
			}
		}

		if (m_modelIsValid)
		{
			InitialiseVariables();
		}
	}

	/// <summary>
	/// Runs after animation so the adjustments are not overwritten.
	/// </summary>
	private void LateUpdate()
	{
		if (m_modelIsValid)
		{
			UpdateTransforms(Time.deltaTime);
		}
	}
}
