/*
 * Shows the mission-start loading screen. It offers the usable starting boosters as buttons and
 * eases the camera toward the mission's initial view. Once the opening transition is over and a
 * Location exists, it waits a few frames, fades in and raises GameLoaded. After loading, a
 * single-player camera also eases from the offset view down to the mission start. Only one booster
 * can be picked per opening.
 */
using UnityEngine;

public class GUIScreen_GameLoad : GUIScreen
{
	public CameraTargetSettings cameraTargetSettings;
	public GUITransition boosterListTransition;
	public GUIElementList boosterList;

	public System.Action GameLoaded;
	
	public GoEaseType cameraEaseType = GoEaseType.SineInOut;
	public float cameraEaseDuration = 0.5f;

	public GoEaseType threatCameraEaseType = GoEaseType.SineIn;

	private bool m_hasSelectedBooster;
	private bool m_hasLoaded;

	private float m_lastCameraElapsedTime;
	/// <summary>
	/// Camera time captured at load, so the post-load ease starts from zero.
	/// </summary>
	private float m_loadedCameraElapsedTime;

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		m_lastCameraElapsedTime = elapsedTime;
		
		var missionStartPos = Mission.Instance.StartPos;
		var initialCameraPos = missionStartPos + (Vector3)Mission.Instance.initialCameraOffset;
		
		Vector3 cameraPos;
		if (!m_hasLoaded || Mission.Instance.IsMultiplayer)
		{
			cameraPos = initialCameraPos;
		}
		else
		{
			var mount = Mission.Instance.GetCurrentStartingMount();
			// Eases over the mount's spawn delay from the load moment, e.g. loaded at camera time
			// 2 with a 1.5 s delay, it reaches missionStartPos at 3.5.
			cameraPos = MathUtils.Ease(initialCameraPos, missionStartPos, threatCameraEaseType, elapsedTime - m_loadedCameraElapsedTime, mount.playerSpawnDelay);
		}

		currentTarget.Copy(initialTarget);
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);

		currentTarget.pos = MathUtils.Ease(initialTarget.pos, cameraPos, cameraEaseType, elapsedTime, cameraEaseDuration);
		
		return true;
	}

	public override void OnOpening()
	{
		base.OnOpening();

		m_hasLoaded = false;
		
		boosterList.ClearElements();
		if (Mission.Instance.startingBoosters.Count > 0)
		{
			foreach (var booster in Mission.Instance.startingBoosters)
			{
				if (booster.CanUse)
				{
					
					// The coin magnet is never offered here, whatever its letter case.
					if(booster.name.Equals("Item_Booster_CoinMagnet",System.StringComparison.CurrentCultureIgnoreCase))
						continue;
					
					var element = boosterList.AddElement<GUIElement_GameBooster>();
					element.BoosterItem = booster;
					// Plain assignment replaces any handler already on the button.
					element.button.Clicked = OnBoosterButtonClicked;
				}
			}
		}
		
		if (boosterList.ElementCount > 0)
		{
			// The selection flag is reset only when there are boosters to show.
			m_hasSelectedBooster = false;
			boosterList.UpdateElementPositions();
			boosterListTransition.Show();
		}
		
		GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();
	}

	public override void OnClosing()
	{
		base.OnClosing();
	
		// Stopping by name works because OnUpdate starts the coroutine by its name string.
		StopCoroutine("RunGameLoadedCallback");
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Runs once per opening: m_hasLoaded guards it, and OnOpening clears it.
		if (!IsTransitioning && Location.Instance && !m_hasLoaded)
		{
			StartCoroutine("RunGameLoadedCallback");
			m_hasLoaded = true;
			m_loadedCameraElapsedTime = m_lastCameraElapsedTime;
		}
	}
	
	System.Collections.IEnumerator RunGameLoadedCallback()
	{
		for (int i = 0; i < loadFrameWaitCount; i++)
		{
			yield return null;
		}

		Singleton<ScreenTransitionManager>.Instance.FadeIn();
		GameLoaded();
	}

	void OnBoosterButtonClicked(GUIButton button)
	{
		// Later clicks are ignored, and a reopening with boosters allows a new pick.
		if (!m_hasSelectedBooster)
		{
			var element = boosterList.FindElement<GUIElement_GameBooster>(e => e.button == button);
			Mission.Instance.SelectStartingBooster(element.BoosterItem);

			boosterListTransition.Hide();
			m_hasSelectedBooster = true;
			
			Yodo1SDKManager.EventWithJson("USE_ITEM_BEGIN",element.BoosterItem.displayName);
			
			GUIPiece.Get<GUIPiece_GameProp>().UseTarget(element.BoosterItem);
		}
	}
	
	int loadFrameWaitCount = 5;
}
