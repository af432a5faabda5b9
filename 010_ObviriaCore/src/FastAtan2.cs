/*
 * Provides two approximations of atan2 in radians. FastAtan2Kappa evaluates a rational formula on
 * each call. FastAtan2Icecore builds tables of arctangents for ratios 0 to 1 once, then on each
 * call picks the octant from the signs and relative sizes of y and x and reads the matching table.
 */
using System;

namespace Obviria.Core
{
    /// <summary>
    /// Computing arctangent2 with a fast approximation
    /// </summary>
    public class FastAtan2Kappa
    {

		private static float PI = 3.1415927f;
		private static float PI_2 = PI / 2f;
		private static float MINUS_PI_2 = -PI_2;

		public static float Atan2(float y, float x)
		{
			// A vertical input gives plus or minus π/2 depending on the sign of y, and the origin
			// returns 0 instead of dividing by zero.
			if (x == 0f)
			{
				if (y > 0f) return PI_2;
				if (y == 0f) return 0f;
				return MINUS_PI_2;
			}

			float atan;
			float z = y / x;
			if ((z > 0f ? z : -z) < 1f)
			{
				// For |z| < 1, atan(z) is approximated by z / (1 + 0.28z²): y = 1, x = 2 gives 0.5
				// / 1.07 ≈ 0.467. A negative x then shifts the result by π into the left
				// half-plane.
				atan = z / (1f + 0.28f * z * z);
				if (x < 0f)
				{
					if (y < 0f) return atan - PI;
					return atan + PI;
				}
			}
			else
			{
				// For |z| ≥ 1 the complement π/2 − z / (z² + 0.28) is used, and a negative y moves
				// the result down by π.
				atan = PI_2 - (z / (z * z + 0.28f));
				if (y < 0f) return atan - PI;
			}
			return atan;
		}
	}

	/// <summary>
	/// Computing atan2 with lookup tables
	/// </summary>
	public static class FastAtan2Icecore
	{
		#region static members
		static int Size_Ac;
		static int Size_Ar;

		static float Pi;
		static float Pi_H;

		static float[] _Atan2;

		static float[] Atan2_PM;
		static float[] Atan2_MP;
		static float[] Atan2_MM;
		static float[] Atan2_R;

		static float[] Atan2_RPM;
		static float[] Atan2_RMP;
		static float[] Atan2_RMM;

		static FastAtan2Icecore()
		{
			Size_Ac = 10000;
			Size_Ar = Size_Ac + 1;

			Pi = (float)Math.PI;
			Pi_H = Pi / 2;

			_Atan2 = new float[Size_Ar];

			Atan2_PM = new float[Size_Ar];
			Atan2_MP = new float[Size_Ar];
			Atan2_MM = new float[Size_Ar];
			Atan2_R = new float[Size_Ar];

			Atan2_RPM = new float[Size_Ar];
			Atan2_RMP = new float[Size_Ar];
			Atan2_RMM = new float[Size_Ar];

			for (var i = 0; i <= Size_Ac; i++)
			{
				// Optimized using Atan2

				var d = (double)i / Size_Ac;
				var c = 1d;
				// Entry i holds atan(i / 10000), covering 0 to π/4, and each other table stores
				// this angle already mapped into its own octant.
				var a = (float)Math.Atan2(c * d, c);

				_Atan2[i] = a;

				Atan2_PM[i] = Pi - a;
				Atan2_MP[i] = -a;
				Atan2_MM[i] = -Pi + a;
				Atan2_R[i] = Pi_H - a;

				Atan2_RPM[i] = Pi_H + a;
				Atan2_RMP[i] = -Pi_H + a;
				Atan2_RMM[i] = -Pi_H - a;
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// y and x must be between -1 and 1
		/// </summary>
		public static float Atan2(float y, float x)
		{
			if (y < 0)
			{
				if (x < 0)
				{
					if (y < x)
						return Atan2_RMM[(int)(x / y * Size_Ac)];
					else
						return Atan2_MM[(int)(y / x * Size_Ac)];
				}
				else
				{
					y = -y;

					if (y > x) // {x >= 0 && y >= 0}
						return Atan2_RMP[(int)(x / y * Size_Ac)];
					else // {x >= 0 && y >= 0}
						return Atan2_MP[(int)(y / x * Size_Ac)];
				}
			}
			else
			{
				if (x < 0)
				{
					x = -x;

					if (y > x) // {x >= 0 && y >= 0}
						return Atan2_RPM[(int)(x / y * Size_Ac)];
					else // {x >= 0 && y >= 0}
						return Atan2_PM[(int)(y / x * Size_Ac)];
				}
				else
				{
					// Dividing the smaller magnitude by the larger keeps the truncated index
					// within 0..10000: y = 1, x = 2 reads _Atan2[5000] ≈ 0.4636, while y = 2, x =
					// 1 reads Atan2_R[5000] = π/2 − 0.4636.
					if (y > x)
						return Atan2_R[(int)(x / y * Size_Ac)];
					else
						return x == 0 ? 0f : _Atan2[(int)(y / x * Size_Ac)];
				}
			}
		}
		#endregion
	}
}
