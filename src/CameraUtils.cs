using UnityEngine;

public static class CameraUtils
{
	/// <summary>
	/// True when the point is in front of the main game camera and inside its view.
	/// </summary>
	public static bool IsPointVisible(Vector3 point)
	{
		Vector3 viewportPos = MainCamera.Instance.GetComponent<Camera>().WorldToViewportPoint(point);
		return viewportPos.z > 0f && viewportPos.x >= 0f && viewportPos.x <= 1f && viewportPos.y >= 0f && viewportPos.y <= 1f;
	}
}
