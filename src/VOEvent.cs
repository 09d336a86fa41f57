/// <summary>
/// The moments a model's voice-over can react to.
/// </summary>
public enum VOEvent
{
	Initial,
	Chatter,
	Burn,
	Select
}
