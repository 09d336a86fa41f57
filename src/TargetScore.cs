/// <summary>
/// A score to beat during a run, from a friend, the personal best or a medal.
/// </summary>
public class TargetScore
{
	public TargetScoreSource Source { get; set; }
	public int Score { get; set; }
	public string DisplayName { get; set; }
	public string PlayerId { get; set; }
	public string IconName { get; set; }
	public int RewardStars { get; set; }
	public Reward Reward { get; set; }
}
