using System;

namespace Vortex.Utils
{
	/// <summary>
	/// Random numbers from one shared generator.
	/// </summary>
	public static class RandomUtils
	{
		private static readonly Random _random = new Random();

		/// <summary>
		/// Returns a random float in [0, 1).
		/// </summary>
		public static float NextFloat()
		{
			return (float)_random.NextDouble();
		}

		/// <summary>
		/// Returns a random float in [0, max).
		/// </summary>
		public static float NextFloat(float max)
		{
			return NextFloat() * max;
		}

		/// <summary>
		/// Returns a random float in [min, max).
		/// </summary>
		public static float NextFloat(float min, float max)
		{
			return min + NextFloat() * (max - min);
		}
	}
}
