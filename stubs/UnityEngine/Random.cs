// Stands in for UnityEngine.Random (Unity engine math): a seeded generator, so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		private static int m_seed;
		private static System.Random m_random = new System.Random(0);

		public static int seed
		{
			get { return m_seed; }
			set { m_seed = value; m_random = new System.Random(value); }
		}

		// 0..1, both ends included.
		public static float value { get { return (float)(m_random.Next() / (double)(int.MaxValue - 1)); } }

		// max excluded.
		public static int Range(int min, int max) { return m_random.Next(min, max); }

		// max included.
		public static float Range(float min, float max) { return min + (max - min) * value; }
	}
}
