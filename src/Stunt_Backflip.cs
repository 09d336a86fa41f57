using System;
using UnityEngine;

/// <summary>
/// Counts whole backward turns from takeoff to landing. A landing with at least one scores
/// pointsPerFlip for each, raising the combo by the count, and raises OnBackflipLanded with the
/// count and the player's category. The score waits a frame, since a crash landing damages the
/// player right after Landed and scores nothing.
/// </summary>
public class Stunt_Backflip : Stunt
{
	public static Action<int, string> OnBackflipLanded;

	public int pointsPerFlip = 500;
	public string stuntName = "BACKFLIP";

	private Player m_player;
	private float m_lastAngle;
	private float m_rotation;
	private Player m_landedPlayer;
	private int m_landedFlips;

	protected override void OnEnable()
	{
		Player.LeftGround += OnLeftGround;
		Player.Landed += OnLanded;
		Player.DamageTaken += OnDamageTaken;
	}

	protected override void OnDisable()
	{
		Player.LeftGround -= OnLeftGround;
		Player.Landed -= OnLanded;
		Player.DamageTaken -= OnDamageTaken;
	}

	public override void OnReset()
	{
		m_player = null;
		m_landedFlips = 0;
	}

	private void OnLeftGround(Player player)
	{
		m_player = player;
		m_lastAngle = player.transform.eulerAngles.z;
		m_rotation = 0;
	}

	private void OnLanded(Player player)
	{
		// A player other than the one that took off (after a mount change) counts nothing.
		if (player == m_player)
		{
			m_landedPlayer = player;
			m_landedFlips = Mathf.FloorToInt(m_rotation / 360);
		}
		m_player = null;
	}

	private void OnDamageTaken(Player previousPlayer, Player player)
	{
		if (previousPlayer == m_landedPlayer)
			m_landedFlips = 0;
	}

	void Update()
	{
		if (m_landedFlips > 0)
		{
			int flips = m_landedFlips;
			m_landedFlips = 0;
			Manager.AddScore(pointsPerFlip * flips, stuntName, flips, m_landedPlayer.IgnitionLevel != FlamePowerup.Level.None);
			if (OnBackflipLanded != null)
				OnBackflipLanded(flips, m_landedPlayer.Category);
		}

		if (!m_player)
			return;

		// Riding right, a backflip turns anticlockwise, which raises z.
		float angle = m_player.transform.eulerAngles.z;
		m_rotation += Mathf.DeltaAngle(m_lastAngle, angle);
		m_lastAngle = angle;
	}
}
