// Stand-in for the Unity engine (UnityEngine): random numbers (xorshift128, seeded from the clock as the engine does).
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static uint s_x, s_y, s_z, s_w;

		/// <summary>The engine seeds its sequence from the clock at start.</summary>
		static Random()
		{
			s_x = (uint)Environment.TickCount;
			s_y = s_x * 1812433253u + 1u;
			s_z = s_y * 1812433253u + 1u;
			s_w = s_z * 1812433253u + 1u;
			if ((s_x | s_y | s_z | s_w) == 0)
			{
				s_w = 1u;
			}
		}

		static uint Next()
		{
			uint t = s_x ^ (s_x << 11);
			s_x = s_y;
			s_y = s_z;
			s_z = s_w;
			s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
			return s_w;
		}

		/// <summary>0 to 1, both included.</summary>
		static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

		/// <summary>min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>min included, max excluded (min when max is not above it).</summary>
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			return (int)(min + (long)(Next() % (uint)((long)max - min)));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}
	}
}
