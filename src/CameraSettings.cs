using UnityEngine;

/// <summary>
/// A location's camera tuning for the game screen: framings for ground and air, near and far from
/// the threat and at the intro, plus the look-ahead that predicts the player's height.
/// </summary>
[System.Serializable]
public class CameraSettings
{
	[Header("Framing")]
	public CameraTargetSettings groundThreatClose = new CameraTargetSettings();
	public CameraTargetSettings groundThreatFar = new CameraTargetSettings();
	public CameraTargetSettings groundIntro = new CameraTargetSettings();
	public CameraTargetSettings airThreatClose = new CameraTargetSettings();
	public CameraTargetSettings airThreatFar = new CameraTargetSettings();
	public CameraTargetSettings airIntro = new CameraTargetSettings();
	public CameraTargetSettings threat = new CameraTargetSettings();
	public CameraTargetSettings loading = new CameraTargetSettings();
	// Distance over which the intro framing gives way.
	public FloatRange introDistanceTransition = new FloatRange(0f, 50f);

	[Header("Threat")]
	public float threatCloseDistance = 10f;
	public float threatFarDistance = 50f;
	public float threatDistanceFilter = 2f;

	[Header("Height")]
	public LayerMask terrainHeightLayerMask;
	public float terrainHeightMin = 2f;
	public float terrainHeightMax = 12f;
	public float heightAboveFloorFilter = 4f;

	[Header("Look ahead")]
	public float lookAheadTime = 1f;
	public int lookAheadSamples = 10;
	public float lookAheadCollisionRadius = 0.5f;
	public float lookAheadHeightStartRatio = 0.5f;

	// Radius around the player that photo panning keeps in view.
	public float visualRadius = 2f;
}
