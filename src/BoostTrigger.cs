using UnityEngine;

/** 
 * Player trigger component to automatically boost the Player's climb speed
 **/
public class BoostTrigger : PlayerTrigger 
{
	#region Types

	public delegate void OnPlayerBoostDelegate( Player player );

	#endregion

	#region Public

	/// <summary>
	/// Static, so one handler set is shared by every boost trigger.
	/// </summary>
	public static OnPlayerBoostDelegate OnPlayerBoost;

	// Burn level to ignite Player to
	public FlamePowerup.Level			ignitionLevel = FlamePowerup.Level.Yellow;
	#endregion

	#region MonoBehaviour

	// Ensure boosting occurs
	protected override void OnPlayerTrigger (Player player)
	{
		player.Ignite( ignitionLevel );

		if (OnPlayerBoost != null)
		{
			OnPlayerBoost(player);
		}
	}
	#endregion

	#region Private

	#endregion 

}
