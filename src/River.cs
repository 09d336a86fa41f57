using UnityEngine;

/// <summary>
/// Flat water from the transform's x over length, its surface at the transform's y. The ocean asks
/// the river first for water heights and surface hits.
/// </summary>
public class River : MonoBehaviour
{
	public static River Instance;

	public float length = 100;

	/// <summary>
	/// Returns false outside the river, leaving height untouched.
	/// </summary>
	public bool GetHeight(float posX, ref float height)
	{
		float startX = transform.position.x;
		if (posX < startX || posX > startX + length)
			return false;

		height = transform.position.y;
		return true;
	}

	/// <summary>
	/// Tests the segment against the part of the surface under the given bounds only, as the ocean
	/// does.
	/// </summary>
	public bool Raycast(Vector3 start, Vector3 end, Vector3 boundsMin, Vector3 boundsMax, ref float waterDistance)
	{
		float left = Mathf.Max(boundsMin.x, transform.position.x);
		float right = Mathf.Min(boundsMax.x, transform.position.x + length);
		if (left >= right)
			return false;

		float y = transform.position.y;
		Vector3 intersection = Vector3.zero;
		if (!GeometryUtils.LineLineIntersection2D(start, end, new Vector3(left, y), new Vector3(right, y), ref intersection))
			return false;

		waterDistance = (intersection - start).magnitude;
		return true;
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
