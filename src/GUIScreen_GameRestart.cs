/*
 * Prepares a mission restart. While the screen is open, the "game_restart" time scale is zero, and
 * the current Unity random seed is stored as RandomUtils.InitialSeed. After the opening
 * transition, a single fade-out starts. When the fade ends, the local human player is removed,
 * music stops, the run count is incremented and ReadyToRestart is raised if assigned.
 */
using UnityEngine;

public class GUIScreen_GameRestart : GUIScreen
{
	public System.Action ReadyToRestart;
	private bool m_hasStartedScreenCapture = false;
	
	public override bool UseCameraShake()
	{
		return false;
	}
	
	public override void OnOpening()
	{
		base.OnOpening();

		TimeScaleManager.SetTimeScale("game_restart", 0);

		RandomUtils.InitialSeed = Random.seed;
		
		m_hasStartedScreenCapture = false;
	}
	
	public override void OnClosed()
	{
		base.OnClosed();

		TimeScaleManager.SetTimeScale("game_restart", 1);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		
		// The flag limits this to one fade per opening; OnOpening clears it.
		if(!IsTransitioning && !m_hasStartedScreenCapture)
		{
			m_hasStartedScreenCapture = true;
			Singleton<ScreenTransitionManager>.Instance.FadeOut(OnFadedOut, Mission.Instance.transitionName);
		}
	}

	private void OnFadedOut()
	{
		PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
		SoundManager.Instance.StopMusic();
		CommentManager.Instance.IncrementRuns();

		if(ReadyToRestart != null)
			{ ReadyToRestart(); }
	}
}
