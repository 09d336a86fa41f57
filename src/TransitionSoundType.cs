/// <summary>
/// Picks the show and hide sounds a transition plays (SoundManager.transitionSounds).
/// </summary>
public enum TransitionSoundType
{
	Normal
}
