/// <summary>
/// What a frame on the versus link carries. Hello (a BlackboardPlayer) and Blackboard (the whole
/// ServerBlackboard) have their own layout; every other type is a BlackboardMessage.
/// </summary>
public enum BlackboardMessageType
{
	// Link
	Hello,
	Blackboard,
	NegotiationComplete,
	Ping,
	Disconnect,
	// Sent on to every player
	Speech,
	// Requests to the server
	PlayerState,
	AddPoints,
	Mission,
	StartGame,
	CancelStartGame,
	Pause,
	ChallengeStatus
}
