/*
 * A mission medal objective: it is complete once the best saved leaderboard score for its mission
 * beats the medal's score under that leaderboard's sort order, and its finalised flag is stored in
 * the save game under the mission and medal names.
 */
using UnityEngine;

public class MissionMedal : MonoBehaviour, IObjective
{
    public Mission mission;
    public int score;

    public string iconName;
    public string description;

    public int rewardStars = 1;
    public Reward reward;

    public string IconName
    {
        get { return iconName; }
    }

    public string Description
    {
        get { return description; }
    }

    public int Score
    {
        get { return score; }
    }

    public LeaderboardUnits ScoreUnits
    {
        // Uses the owning mission's units so the medal score is shown like the leaderboard scores.
        get { return mission.Units; }
    }

    public int RewardStars
    {
        get { return rewardStars; }
    }

    public Reward Reward
    {
        get { return reward; }
    }

    public bool IsComplete
    {
        get
        {
            var leaderboard = SaveGameManager.GetLeaderboard(mission.name);

            // Without a saved leaderboard or any entries the medal is incomplete; otherwise only
            // entry 0, the top score, is compared.
            if(leaderboard != null && leaderboard.EntryCount > 0)
            {
                return LeaderboardUtils.IsScoreBetter(
                    leaderboard.Sorting, leaderboard.GetEntry(0).Score, score);
            }

            return false;
        }
    }

    public bool IsFinalised
    {
        get { return SaveGameManager.GetMedalIsFinalised(mission.name, name); }
        set { SaveGameManager.SetMedalIsFinalised(mission.name, name, value); }
    }

    public string UniqueId
    {
        // For example "desert-gold" for a medal object named gold in a mission named desert.
        get { return mission.name + "-" + name; }
    }
}
