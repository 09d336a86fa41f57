/// <summary>
/// The rider tumbling after a crash: no control, and once timeToLive has passed it gets up as
/// dismountPlayer at the next moment it is on the ground.
/// </summary>
public class Player_Tumble : Player
{
	protected override bool HasControl
	{
		get { return false; }
	}

	protected override bool CanExpire
	{
		get { return Actor.OnGround; }
	}
}
