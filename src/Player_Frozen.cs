/// <summary>
/// The player frozen in a block of ice: no control until timeToLive thaws it into dismountPlayer.
/// </summary>
public class Player_Frozen : Player
{
	protected override bool HasControl
	{
		get { return false; }
	}
}
