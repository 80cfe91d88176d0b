// Stands in for part of Unity's engine: UnityEngine.Random (Range over ints and floats).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random random_ = new System.Random();

		/// <summary>A float between 0 and 1, both included.</summary>
		public static float value { get { return Range(0f, 1f); } }

		/// <summary>An int in [min, max) (min when max &lt;= min).</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			lock (random_) return random_.Next(min, max);
		}

		/// <summary>A float between min and max, both included.</summary>
		public static float Range(float min, float max)
		{
			double t;
			lock (random_) t = random_.NextDouble();
			return (float)(min + (max - min) * t);
		}
	}
}
