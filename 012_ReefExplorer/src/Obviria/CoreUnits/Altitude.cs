/*
 * Wraps an altitude in meters as a float, with an Empty marker value. Ordering, scaling and ratio
 * operators reject Empty by throwing a plain Exception, while ==, != and Equals compare raw meters
 * and so accept it.
 */
using System;
using System.Diagnostics;
using Obviria.Core;

namespace Obviria.CoreUnits
{
	[DebuggerDisplay("{Meter}m")]
	public struct Altitude
	{
		/// <summary>
		/// Empty is only a marker value: IsEmpty is true for any altitude whose meters exactly
		/// equal it.
		/// </summary>
		public static readonly Altitude Empty = Altitude.FromMeter(666.666f);
		public static readonly Altitude Zero = Altitude.FromMeter(0);		

		public float Meter;

		public static Altitude FromMeter(float meter)
		{
			return new Altitude(meter);
		}

		Altitude(float meter)
		{
			this.Meter = meter;
		}

		public bool IsEmpty
		{
			get { return this.Meter == Empty.Meter; }
		}

		public static bool operator ==(Altitude a, Altitude b)
		{
			return a.Meter == b.Meter;
		}

		public static bool operator !=(Altitude a, Altitude b)
		{
			return !(a.Meter == b.Meter);
		}

		public override bool Equals(object obj)
		{
			return obj is Altitude && this == (Altitude)obj;
		}

		public override int GetHashCode()
		{
			// Truncating to int makes values such as 12.2 and 12.9 share hash 12. This stays
			// consistent with == because equal meters always give equal hashes.
			return (int)(Meter);
		}

		public static bool operator >(
			Altitude a,
			Altitude b)
		{
			// Each comparison and arithmetic operator throws before reading meters when an operand
			// is Empty, so callers must test IsEmpty first.
			if (a.IsEmpty)
				throw new System.Exception();

			if (b.IsEmpty)
				throw new System.Exception();

			return a.Meter > b.Meter;
		}

		public static bool operator <(
			Altitude a,
			Altitude b)
		{
			if (a.IsEmpty)
				throw new System.Exception();

			if (b.IsEmpty)
				throw new System.Exception();

			return a.Meter < b.Meter;
		}

		public static bool operator >=(
			Altitude a,
			Altitude b)
		{
			if (a.IsEmpty)
				throw new System.Exception();

			if (b.IsEmpty)
				throw new System.Exception();

			return a.Meter >= b.Meter;
		}

		public static bool operator <=(
			Altitude a,
			Altitude b)
		{
			if (a.IsEmpty)
				throw new System.Exception();

			if (b.IsEmpty)
				throw new System.Exception();

			return a.Meter <= b.Meter;
		}

		public static Altitude operator *(
			Altitude a,
			float value)
		{
			if (a.IsEmpty)
				throw new System.Exception();

			return new Altitude(a.Meter * value);
		}

		public static Altitude operator /(
			Altitude a,
			float value)
		{
			if (a.IsEmpty)
				throw new System.Exception();

			return new Altitude(a.Meter / value);
		}

		public static double operator /(
			Altitude a,
			Altitude b)
		{
			if (a.IsEmpty)
				throw new System.Exception();

			if (b.IsEmpty)
				throw new System.Exception();

			// The ratio of two altitudes is computed in float and then widened to double; for
			// example, 30 m / 120 m gives 0.25.
			return a.Meter / b.Meter;
		}
	}
}
