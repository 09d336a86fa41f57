using UnityEngine;

/// <summary>
/// How the camera frames its target: offset from it (world space), rotation (Euler angles), the
/// viewport point the target sits at, zoom (divides the offset) and a field-of-view scale.
/// </summary>
[System.Serializable]
public class CameraTargetSettings
{
	public Vector3 offset = new Vector3(0f, 0f, -20f);
	public Vector3 rotation;
	public Vector2 centre = new Vector2(0.5f, 0.5f);
	public float zoom = 1f;
	public float fovScale = 1f;

	public void Copy(CameraTargetSettings other)
	{
		offset = other.offset;
		rotation = other.rotation;
		centre = other.centre;
		zoom = other.zoom;
		fovScale = other.fovScale;
	}

	public void LerpTo(CameraTargetSettings other, float ratio)
	{
		offset = Vector3.Lerp(offset, other.offset, ratio);
		rotation = Vector3.Lerp(rotation, other.rotation, ratio);
		centre = Vector2.Lerp(centre, other.centre, ratio);
		zoom = Mathf.Lerp(zoom, other.zoom, ratio);
		fovScale = Mathf.Lerp(fovScale, other.fovScale, ratio);
	}
}
