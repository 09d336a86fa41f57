using UnityEngine;

/// <summary>
/// Where the main camera looks: the target position plus framing, as in CameraTargetSettings.
/// Screens fill one in each frame (GUIScreen.UpdateCameraTarget), easing from the target the
/// camera had when the screen opened.
/// </summary>
public class CameraTarget
{
	public Vector3 pos;
	public Vector3 offset = new Vector3(0f, 0f, -20f);
	public Vector3 rotation;
	public Vector2 centre = new Vector2(0.5f, 0.5f);
	public float zoom = 1f;
	public float fovScale = 1f;

	public void Copy(CameraTarget other)
	{
		pos = other.pos;
		offset = other.offset;
		rotation = other.rotation;
		centre = other.centre;
		zoom = other.zoom;
		fovScale = other.fovScale;
	}

	public void ApplySettings(CameraTargetSettings settings)
	{
		offset = settings.offset;
		rotation = settings.rotation;
		centre = settings.centre;
		zoom = settings.zoom;
		fovScale = settings.fovScale;
	}

	/// <summary>
	/// Moves from this target toward another by the eased ratio of time over duration.
	/// </summary>
	public void EaseTo(CameraTarget target, GoEaseType easeType, float time, float duration)
	{
		float ratio = MathUtils.GetEaseRatio(easeType, time, duration);
		pos += (target.pos - pos) * ratio;
		LerpFraming(target.offset, target.rotation, target.centre, target.zoom, target.fovScale, ratio);
	}

	/// <summary>
	/// As EaseTo, for the framing only; the position stays.
	/// </summary>
	public void EaseToSettings(CameraTargetSettings settings, GoEaseType easeType, float time, float duration)
	{
		float ratio = MathUtils.GetEaseRatio(easeType, time, duration);
		LerpFraming(settings.offset, settings.rotation, settings.centre, settings.zoom, settings.fovScale, ratio);
	}

	private void LerpFraming(Vector3 toOffset, Vector3 toRotation, Vector2 toCentre, float toZoom, float toFovScale, float ratio)
	{
		// Unclamped, so back and elastic eases overshoot.
		offset += (toOffset - offset) * ratio;
		rotation += (toRotation - rotation) * ratio;
		centre += (toCentre - centre) * ratio;
		zoom += (toZoom - zoom) * ratio;
		fovScale += (toFovScale - fovScale) * ratio;
	}
}
