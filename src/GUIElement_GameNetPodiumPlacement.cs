/// <summary>
/// One player's row on the versus podium.
/// </summary>
public class GUIElement_GameNetPodiumPlacement : GUIElement_Base
{
	public UILabel placementLabel;
	public UISprite avatarSprite;
	public UILabel nameLabel;
	public UILabel pointsLabel;

	/// <summary>
	/// Copied from player.placement in Setup, so it is 0 until Setup first runs.
	/// </summary>
	public int Placement { get; private set; }

	public void Setup(BlackboardPlayer player)
	{
		Placement = player.placement;
		placementLabel.text = player.placement.ToString();
		avatarSprite.spriteName = player.GetAvatarIconName();
		nameLabel.text = player.displayName;
		// N0 adds the culture's group separators, so 12345 shows as 12,345 in English.
		pointsLabel.text = player.points.ToString("N0");
	}
}
