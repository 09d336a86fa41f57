/// <summary>
/// How a downloaded save game is combined with the local one.
/// </summary>
public enum SaveGameMergeMode
{
	Normal,		// Local changes are applied on top of the downloaded save
	Overwrite	// The downloaded save replaces the local one
}
