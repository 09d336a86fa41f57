/// <summary>
/// Picks the press and release sounds a button plays (SoundManager.buttonSounds).
/// </summary>
public enum ButtonSoundType
{
	Normal
}
