public static class RandomUtils
{
	// The random seed recorded when a game is restarted.
	public static int InitialSeed;
}
