using System.Collections;

// --------------------------------------------------------------
// Task to submit the player's rating of a mission
// --------------------------------------------------------------
public class OnlineTask_SubmitMissionRating : OnlineTask {
	// Internal data
	private string m_missionId;

	// Constructor
	public OnlineTask_SubmitMissionRating(string missionId, int rating) {
		m_missionId = missionId;
		Rating = rating;
	}

	// Synchronous properties
	public string MissionId { get { return m_missionId; } }
	// May still change while the task waits in the queue.
	public int Rating { get; set; }

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.SubmitMissionRating; }
	}

	public override string Url {
		get { return "/missions/rate"; }
	}

	protected override Hashtable GetPostData() {
		var postData = new Hashtable();
		postData["mission_id"] = m_missionId;
		postData["rating"] = Rating;
		return postData;
	}

	protected override void DoHandleRequestSuccess() {
		// Clears the pending flag only if the sent rating is still the current one.
		SaveGameManager.SetMissionRatingSubmitted(m_missionId, Rating);
		Finish();
	}

	// Debug string
	public override string ToString() {
		return base.ToString() + " - " + m_missionId + ", " + Rating;
	}
}
