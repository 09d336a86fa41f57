/// <summary>
/// Scores a trick of the given directions that ends in the air: points, raising the combo by one.
/// </summary>
public class Stunt_Trick : Stunt
{
	public Player.TrickDirectionMask directions = Player.TrickDirectionMask.Any;
	public int points = 250;
	public string stuntName = "TRICK";

	protected override void OnEnable()
	{
		Player.TrickFinished += OnTrickFinished;
	}

	protected override void OnDisable()
	{
		Player.TrickFinished -= OnTrickFinished;
	}

	private void OnTrickFinished(Player player, Player.Trick trick, bool success)
	{
		if (success && ((int)directions & (1 << (int)trick.direction)) != 0)
			Manager.AddScore(points, stuntName, 1, player.IgnitionLevel != FlamePowerup.Level.None);
	}
}
