namespace DALTETEC.Math
{
	/// <summary>
	/// Cubic easing curves: t is the elapsed time, b the start value, c the change and d the
	/// duration. For example EaseOutCubic(0.5, 0, 1, 1) is 0.875.
	/// </summary>
	public static class DALTETECEasing
	{
		public static float EaseInCubic(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t * t + b;
		}

		public static float EaseOutCubic(float t, float b, float c, float d)
		{
			t = t / d - 1;
			return c * (t * t * t + 1) + b;
		}

		public static float EaseInOutCubic(float t, float b, float c, float d)
		{
			t /= d / 2;
			if (t < 1)
			{
				return c / 2 * t * t * t + b;
			}

			t -= 2;
			return c / 2 * (t * t * t + 2) + b;
		}
	}
}
