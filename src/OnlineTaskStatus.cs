/// <summary>
/// A task moves from Idle to Waiting to Processing to Finished.
/// </summary>
public enum OnlineTaskStatus
{
	Idle,
	NotStarted = Idle,
	Waiting,
	Processing,
	Finished
}
