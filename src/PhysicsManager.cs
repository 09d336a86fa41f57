using UnityEngine;

/// <summary>
/// Height and ceiling queries using 2D raycasts. The result buffers are shared, so each query
/// overwrites the previous results.
/// </summary>
public class PhysicsManager : Singleton<PhysicsManager> {

	// Consts
	private const float GroundRaycastStartHeight = 1000f;

	// The slope data uses a different coordinate system so there is a offset from the ground heights
	// Instead of using that slope offset anywhere that slope height info is used, just use the ground raycast results with a small offset
	private const float HeightRaycastFudgeOffsetX = -0.01f;

	// The max number of height layers we can have, account for slope, ground and at least 6 cave layers
	private const int MaxLowerHeightLayers = 10;

	// Variables
	public LayerMask groundLayerMask;
	public LayerMask ceilingLayerMask;

	// Accessors
	public RaycastHit2D[] RaycastResults {
        // The single-slot buffer, overwritten by every query except GetLowestDynamicHeight.
        get { return m_heightRaycastResults; }
    }

	// Members
	private Vector2 m_heightRayOrigin;
	private Vector2 m_heightRayDirection;
	/// <summary>
	/// One slot, because only the first hit is ever read.
	/// </summary>
	private RaycastHit2D[] m_heightRaycastResults;
	/// <summary>
	/// If more than ten colliders lie under a point, only ten come back, so the last one read may
	/// not be the lowest.
	/// </summary>
	private RaycastHit2D[] m_lowerHeightRaycastResults;

	// Functions

	// Do a raycast to work out the ground height at a particular position
	public bool GetGroundHeight(float posX, ref float height) {
		return GetDynamicHeight(posX, groundLayerMask, ref height);
	}

	/// <summary>
	/// The ray starts at height 1000, so ground above that is missed. The last two arguments limit
	/// hits to colliders at depth 0, unlike the other overloads.
	/// </summary>
	public bool GetDynamicHeight(float posX, LayerMask layerMask, ref float height) {
		m_heightRayOrigin.x = posX;
		m_heightRayOrigin.y = GroundRaycastStartHeight;
		// Sampled 0.01 to the left: for posX 5, the ray is cast at x 4.99.
		m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

		int numResults= Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_heightRaycastResults, float.PositiveInfinity, layerMask.value, 0f, 0f);
		if(numResults > 0) {
			height = m_heightRaycastResults[0].point.y;
			return true;
		}
		return false;
	}

	// Do a raycast to work out the lowest height at a particular position
	public bool GetLowestDynamicHeight(float posX, ref float height) {
		m_heightRayOrigin.x = posX;
		m_heightRayOrigin.y = GroundRaycastStartHeight;
		m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

		// Uses the default layer mask rather than groundLayerMask. The last hit stored is the
		// farthest down.
		int numResults= Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_lowerHeightRaycastResults, float.PositiveInfinity);
		if(numResults > 0) {
			height = m_lowerHeightRaycastResults[numResults - 1].point.y;
			return true;
		}
		return false;
	}

	// Do a raycast to work out the ground height at a particular position
	public bool GetGroundHeight(Vector2 pos, ref float height) {
		return GetDynamicHeight(pos, groundLayerMask, ref height);
	}

	public bool GetDynamicHeight(Vector2 pos, LayerMask layerMask, ref float height) {
		// Casts from pos itself, not from height 1000, so ground above pos is not found.
		m_heightRayOrigin = pos;
		m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

		int numResults= Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_heightRaycastResults, float.PositiveInfinity, layerMask.value);
		if(numResults > 0) {
			height = m_heightRaycastResults[0].point.y;
			return true;
		}
		return false;
	}

	// Do a raycast to work out the ground height at a particular position
	public bool GetGroundHeightAndNormal(float posX, ref float height, ref Vector2 normal) {
		return GetDynamicHeightAndNormal(posX, groundLayerMask, ref height, ref normal);
	}

	public bool GetDynamicHeightAndNormal(float posX, LayerMask layerMask, ref float height, ref Vector2 normal) {
		m_heightRayOrigin.x = posX;
		m_heightRayOrigin.y = GroundRaycastStartHeight;
		m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

		int numResults= Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_heightRaycastResults, float.PositiveInfinity, layerMask.value);
		if(numResults > 0) {
			height = m_heightRaycastResults[0].point.y;
			normal = m_heightRaycastResults[0].normal;
			return true;
		}
		return false;
	}

	// Do a raycast to work out the ground height at a particular position
	public bool GetGroundHeightAndNormal(Vector2 pos, ref float height, ref Vector2 normal) {
		return GetDynamicHeightAndNormal(pos, groundLayerMask, ref height, ref normal);
	}

	public bool GetDynamicHeightAndNormal(Vector2 pos, LayerMask layerMask, ref float height, ref Vector2 normal) {
		m_heightRayOrigin = pos;
		m_heightRayOrigin.x += HeightRaycastFudgeOffsetX;

		int numResults = Physics2D.RaycastNonAlloc(m_heightRayOrigin, m_heightRayDirection, m_heightRaycastResults, float.PositiveInfinity, layerMask.value);
		if(numResults > 0) {
			height = m_heightRaycastResults[0].point.y;
			normal = m_heightRaycastResults[0].normal;
			return true;
		}
		return false;
	}

	// Do a raycast upwards to work out the distance to the ceiling above a position
	public bool GetDistanceToCeiling(Vector2 pos, ref float distanceToCeiling) {
		m_heightRayOrigin = pos;

		// Casts upward with no x offset. A hit at y 5 from pos.y 2 gives a distance of 3.
		int numResults = Physics2D.RaycastNonAlloc(m_heightRayOrigin, new Vector2(0f, 1f), m_heightRaycastResults, float.PositiveInfinity, ceilingLayerMask.value);
		if(numResults > 0) {
			distanceToCeiling = m_heightRaycastResults[0].point.y - pos.y;
			return true;
		}
		return false;
	}

	// Check if there is a cave roof above the point
	public bool IsPointInCave(Vector2 pos) {
		// Set the distance to an impossible value - just in case
		float distanceToCeiling = float.MaxValue;
		// Any ceiling hit above pos counts as being in a cave. The distance is not used.
		return GetDistanceToCeiling(pos, ref distanceToCeiling);
	}

	public bool IsPointAboveCave(Vector3 pos) {
		// Always returns false.
		return false;
	}

	// Check if the position is within any cave or higher
	public bool IsPositionInOrAboveCave(int posX) {
		// Always returns false.
		return false;
	}

	// Monobehaviour
	protected override void Awake() {
		base.Awake();

		// The direction and buffers are set only here. Queries made before Awake find them unset.
		m_heightRayDirection = new Vector2(0, -1f);
		m_heightRaycastResults = new RaycastHit2D[1];
		m_lowerHeightRaycastResults = new RaycastHit2D[MaxLowerHeightLayers];
	}
}
