/// <summary>
/// The screen every player of a versus game is on, as the server decides it.
/// </summary>
public enum BlackboardScreenState
{
	Lobby,
	Countdown,
	Loading,
	Game,
	Pause,
	Challenge,
	Points,
	Podium
}
