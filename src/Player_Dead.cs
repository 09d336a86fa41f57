/// <summary>
/// The player once caught: no control, and it cannot be caught again.
/// </summary>
public class Player_Dead : Player
{
	protected override bool HasControl
	{
		get { return false; }
	}

	public override bool CanDieByAvalanche()
	{
		return false;
	}
}
