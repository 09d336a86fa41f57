/// <summary>
/// The layers that spawned objects are managed in, one SpawnManager each.
/// </summary>
public enum SpawnLayer
{
	Game
}
