// Stand-in for UnityEngine.Random (engine): random numbers; Engine.Reset reseeds it so runs repeat.
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random generator = new System.Random(0);

		internal static void Reseed()
		{
			generator = new System.Random(0);
		}

		// A float in [min, max], both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)(generator.Next(0, 16777217) / 16777216.0);
		}

		// An int in [min, max): max is excluded; min when the range is empty.
		public static int Range(int min, int max)
		{
			return max <= min ? min : generator.Next(min, max);
		}
	}
}
