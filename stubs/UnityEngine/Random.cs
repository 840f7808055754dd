// Stand-in of the Unity engine: Random, a seedable source of random numbers.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int currentSeed = Environment.TickCount;
		static System.Random rng = new System.Random(currentSeed);

		// Setting the seed restarts the sequence, so a run can be repeated.
		public static int seed
		{
			get { return currentSeed; }
			set { currentSeed = value; rng = new System.Random(value); }
		}

		// A number in [0, 1], both ends included.
		public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

		// A number in [min, max], both ends included.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// A number in [min, max): the maximum is excluded; min when both are equal.
		// With max below min it is in (max, min].
		public static int Range(int min, int max)
		{
			if (min < max) return rng.Next(min, max);
			if (min > max) return min - rng.Next(0, min - max);
			return min;
		}

		// A point on the sphere of radius 1, evenly spread.
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = (float)(rng.NextDouble() * 2.0 - 1.0);
				double angle = rng.NextDouble() * 2.0 * Math.PI;
				float r = (float)Math.Sqrt(1.0 - z * z);
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}
	}
}
