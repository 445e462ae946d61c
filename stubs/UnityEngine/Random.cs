// Stand-in for Unity's UnityEngine.Random.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		// Between 0 and 1, both included.
		public static float value { get { return (float)(generator.Next(0x1000001) / (double)0x1000000); } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		// min included, max excluded (min when max <= min).
		public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }
	}
}
