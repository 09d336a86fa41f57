/*
 * Counts landed backflips that meet every condition in backflipRequirements. The landing's
 * consecutive flip count is added as progress. When consecutiveTrickCount is above zero, it also
 * counts successful matching tricks made since the last takeoff.
 */
using System;
using UnityEngine;

public class Challenge_Backflip : Challenge_Count
{
	[Serializable]
	public class BackflipRequirements
	{
		public string playerCategory;

		public int consecutiveCount = 1;

		public bool insideCave;

		/// <summary>
		/// Each trick direction is tested against the bit at position (1 &lt;&lt; direction).
		/// </summary>
		public Player.TrickDirectionMask trickDirectionMask = Player.TrickDirectionMask.Any;

		public int consecutiveTrickCount;

		public FlamePowerup.Level ignitionLevel;

		public PhysicsMaterial2D physicsMaterial;
	}

	public BackflipRequirements backflipRequirements;

	/// <summary>
	/// Reset when the player leaves the ground. It is only updated while the trick handlers are
	/// subscribed; otherwise it stays at 0, which still passes a required count of 0.
	/// </summary>
	private int m_consecutiveTrickCount;

	private void OnPlayerTakeoff(Player player)
	{
		m_consecutiveTrickCount = 0;
	}

	private void OnPlayerTrickFinished(Player player, Player.Trick trick, bool success)
	{
		// Example: a trick whose direction value is 2 tests bit 4, so the mask must contain that
		// bit.
		if (success && (string.IsNullOrEmpty(backflipRequirements.playerCategory) || backflipRequirements.playerCategory == player.Category) && ((uint)backflipRequirements.trickDirectionMask & (uint)(1 << (int)trick.direction)) != 0)
		{
			m_consecutiveTrickCount++;
		}
	}

	private void OnBackflipLanded(int consecutiveCount, string mountCategory)
	{
		// Example: with consecutiveCount 2 required, a triple flip passes and adds 3 to the count.
		// The material check uses the collider of the last ground contact.
		if (consecutiveCount >= backflipRequirements.consecutiveCount && (string.IsNullOrEmpty(backflipRequirements.playerCategory) || backflipRequirements.playerCategory == mountCategory) && (!backflipRequirements.insideCave || PhysicsManager.Instance.IsPointInCave(Player.Instance.transform.position)) && m_consecutiveTrickCount >= backflipRequirements.consecutiveTrickCount && Player.Instance.IgnitionLevel >= backflipRequirements.ignitionLevel && (backflipRequirements.physicsMaterial == null || backflipRequirements.physicsMaterial == Player.Instance.Actor.LastGroundContactCollider.sharedMaterial))
		{
			IncrementCount(consecutiveCount);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// The handler subscriptions here and in OnDisable depend on the same condition. Changing
		// consecutiveTrickCount while the challenge is enabled would leave the two out of step.
		if (backflipRequirements.consecutiveTrickCount > 0)
		{
			Player.LeftGround += OnPlayerTakeoff;
			Player.TrickFinished += OnPlayerTrickFinished;
		}
		Stunt_Backflip.OnBackflipLanded += OnBackflipLanded;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (backflipRequirements.consecutiveTrickCount > 0)
		{
			Player.LeftGround -= OnPlayerTakeoff;
			Player.TrickFinished -= OnPlayerTrickFinished;
		}
		Stunt_Backflip.OnBackflipLanded -= OnBackflipLanded;
	}
}
