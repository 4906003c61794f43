// Stand-in for the Unity engine (not Unity's code): Random, a seedable xorshift128 generator shared by the game.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static uint s0, s1, s2, s3;
		static int s_Seed;

		static Random()
		{
			Seed(Environment.TickCount);
		}

		// Setting the seed restarts the sequence, so the same seed gives the same numbers.
		public static int seed
		{
			get { return s_Seed; }
			set { Seed(value); }
		}

		static void Seed(int value)
		{
			s_Seed = value;
			s0 = (uint)value;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		// 0 to 1, both ends included.
		public static float value
		{
			get { return (Next() & 0x7FFFFFu) / 8388607f; }
		}

		// Float range: min and max both included.
		public static float Range(float min, float max)
		{
			float t = value;
			return min * (1f - t) + max * t;
		}

		// Int range: min included, max excluded (when max < min: max excluded, min included).
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return min + (int)(Next() % (uint)(max - min));
			return min - (int)(Next() % (uint)(min - max));
		}
	}
}
