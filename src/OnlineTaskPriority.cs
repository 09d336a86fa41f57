/// <summary>
/// Queued tasks run in ascending order of priority, so earlier values go first.
/// </summary>
public enum OnlineTaskPriority
{
	ServerStatus,
	Login,
	LinkAccount,
	DownloadSaveGame,
	UploadSaveGame,
	UpdateProfile,
	LookupFriends,
	LookupFriendsById,
	LoadEvents,
	LoadNews,
	LoadLeaderboard,
	RankPrediction,
	SubmitMissionRating,
	SubmitSupportTicket,
	SubmitCountlyRequest
}
