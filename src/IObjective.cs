/// <summary>
/// Something the player completes for stars or a reward: a challenge, a medal or a starting mount.
/// </summary>
public interface IObjective
{
	string UniqueId { get; }
	string IconName { get; }
	string Description { get; }
	int RewardStars { get; }
	Reward Reward { get; }
	bool IsComplete { get; }
	// Set once the completion has been shown to the player and its stars counted.
	bool IsFinalised { get; set; }
}
