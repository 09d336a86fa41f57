using UnityEngine;

/** Freezes the Player and disables inputs 
 **/
public class FreezeTrigger : Hazard_Rect
{
	/// <summary>
	/// Replaces the hazard's hit response with a freeze and does not call the base version.
	/// </summary>
	protected override void HitPlayer (Player player)
	{
		player.Freeze();
	}
}
