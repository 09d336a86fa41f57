/// <summary>
/// A group whose volume screens can lower; each value ducks the sound group of the same number.
/// </summary>
public enum DuckGroup
{
	World = SoundGroup.World
}
