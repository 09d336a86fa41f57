/// <summary>
/// Holds the camera at the mission start position with the hub screen's camera settings, then, once
/// no transition is running and a location exists, switches to the hub and title screens and fades
/// in.
/// </summary>
public class GUIScreen_HubLoad : GUIScreen
{
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.ApplySettings(Get<GUIScreen_Hub>().cameraTargetSettings);
		return true;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (!IsTransitioning && (bool)Location.Instance)
		{
			GUIScreenManager.SetScreens(Get<GUIScreen_Hub>(), Get<GUIScreen_Title>());
			Singleton<ScreenTransitionManager>.Instance.FadeIn();
		}
	}
}
