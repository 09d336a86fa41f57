using System.Collections;

// --------------------------------------------------------------
// Task to send the player's profile to the server
// --------------------------------------------------------------
public class OnlineTask_UpdateProfile : OnlineTask {
	// Internal data
	private OnlinePlayer m_updatedPlayer;

	// Constructor
	public OnlineTask_UpdateProfile() {}

	// Synchronous properties
	public OnlinePlayer UpdatedPlayer { get { return m_updatedPlayer; } }

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.UpdateProfile; }
	}

	public override string Url {
		get { return "/players/update"; }
	}

	protected override Hashtable GetPostData() {
		// Built when the request is sent, so it carries the latest local progress.
		var player = new OnlinePlayer();
		player.name = OnlineManager.Instance.PlayerName;
		player.avatar = OnlineManager.Instance.PlayerAvatar;
		player.rank = RankManager.Instance.CurrentRank;
		player.stars = ChallengeManager.Instance.TotalCurrentStars;
		player.coins = SaveGameManager.Coins;
		return player.ToHashtable();
	}

	protected override void DoHandleRequestSuccess() {
		try {
			var core = (Hashtable)ResultObj;
			m_updatedPlayer = new OnlinePlayer(HashtableUtils.GetHashtable(core, "player"));
			Finish();
		}
		catch (System.Exception) {
			Abort(OnlineClient.Result.UnexpectedResponse);
		}
	}
}
