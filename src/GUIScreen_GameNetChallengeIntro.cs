/*
 * Opens a multiplayer challenge by showing the attention banner and player names and hiding the
 * powerup piece. It eases the game time scale from its value at opening down to zero, then flashes
 * the challenge once after flashChallengeDelay. The flash speeds up as a challenge-attack mission
 * progresses, and TotalShowDuration gives the delay plus the flash audio length at that speed.
 * Closing plays a random begin sound and restores the time scale and HUD.
 */
using UnityEngine;

public class GUIScreen_GameNetChallengeIntro : GUIScreen
{
	public float timeTransitionDuration = 0.5f;
	public float flashChallengeDelay = 0.2f;
	public Sound[] beginSounds;

	public float flashSpeedScaleMax = 1.6f;

	private float m_initialTimeScale;
	private bool m_hasFlashedChallenge;

	public float TotalShowDuration
	{
		get
		{
			return flashChallengeDelay + GUIPiece.Get<GUIPiece_GameNetChallenge>().CalculateFlashAudioDuration(FlashSpeedScale);
		}
	}

	private float FlashSpeedScale
	{
		get
		{
			if (Mission.Instance is Mission_MultiplayerChallengeAttack)
			{
				var challengeMission = Mission.Instance as Mission_MultiplayerChallengeAttack;
				// Example: 30 s into a 60 s game gives 0.5, so the scale is Lerp(1, 1.6, 0.5) =
				// 1.3; other mission types always use 1.
				var normalizedMissionTime = Singleton<NetClient>.Instance.ClientBlackboard.GetElapsedMissionTime() / challengeMission.gameDuration;

				return Mathf.Lerp(1f, flashSpeedScaleMax, Mathf.Clamp01(normalizedMissionTime));
			}

			return 1f;
		}
	}

	public override void OnOpening()
	{
		base.OnOpening();

		GUIPiece.Get<GUIPiece_GameNetChallenge>().ShowAttention();
		GUIPiece.Get<GUIPiece_GameNetPoints>().ShowNames();
		GUIPiece.Get<GUIPiece_GamePowerup>().Hide();

		m_hasFlashedChallenge = false;

		m_initialTimeScale = Time.timeScale;
		TimeScaleManager.SetTimeScale("mp_challenge_intro", m_initialTimeScale);
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	public override void OnClosing()
	{
		base.OnClosing();
		
		// Guarded so an empty array plays nothing.
		if (beginSounds.Length > 0)
		{
			var sound = beginSounds[Random.Range(0, beginSounds.Length)];
			SoundManager.Instance.PlaySound(sound, SoundGroup.UI);
		}
		
		TimeScaleManager.SetTimeScale("mp_challenge_intro", 1f);

		GUIPiece.Get<GUIPiece_GameNetChallenge>().HideAttention();
		GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
		GUIPiece.Get<GUIPiece_GamePowerup>().Show();
	}

	public override void OnClosed()
	{
		base.OnClosed();
	}

	public override void OnUpdate()
	{
		// The scale is initial × (1 − sin(t·π/2)) with t capped at 1, reaching 0 at
		// timeTransitionDuration; halfway it is about 0.29 of the initial.
		TimeScaleManager.SetTimeScale("mp_challenge_intro", m_initialTimeScale * (1f - Mathf.Sin(Mathf.Min(1f, TimeSinceOpen / timeTransitionDuration) * Mathf.PI * 0.5f)));

		if (!m_hasFlashedChallenge && TimeSinceOpen >= flashChallengeDelay)
		{
			GUIPiece.Get<GUIPiece_GameNetChallenge>().Flash(FlashSpeedScale);
			m_hasFlashedChallenge = true;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}
}
