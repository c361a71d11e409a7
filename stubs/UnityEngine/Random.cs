// Stand-in for Unity 4's UnityEngine.Random: a seedable generator (EngineHost.Reset seeds it with 0).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random(0);

		public static int seed
		{
			set { s_Random = new System.Random(value); }
		}

		/// <summary>Between min and max, both included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * (float)s_Random.NextDouble(); }

		/// <summary>From min (included) to max (excluded); min when max &lt;= min.</summary>
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
	}
}
