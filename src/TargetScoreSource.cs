/// <summary>
/// Tells where a TargetScore's score comes from: a friend or a medal.
/// </summary>
public enum TargetScoreSource
{
	Friend,
	Medal
}
