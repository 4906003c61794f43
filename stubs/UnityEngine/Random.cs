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

		public static void InitState(int seed)
		{
			Seed(seed);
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

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 dir = onUnitSphere;
				float r = (float)Math.Pow(value, 1.0 / 3.0);
				return dir * r;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(value);
				return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
			}
		}
	}
}
