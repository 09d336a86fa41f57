/// <summary>
/// The channel a sound plays on; each has its own source, so each can be ducked on its own.
/// </summary>
public enum SoundGroup
{
	UI,
	World
}
