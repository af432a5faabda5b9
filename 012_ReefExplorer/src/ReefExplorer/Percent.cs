/*
 * Represents a proportion stored as a double fraction, where 1.0 means 100 percent. It can be
 * created from a fraction, from a 0–100 value, or from an integer string read from a file. The
 * arithmetic and comparison operators work directly on the fraction, and the Threadhold methods
 * clamp it to [-1, 1] or [0, 1]. Formatting converts back to the 0–100 scale for display and file
 * output.
 */
using System.Diagnostics;
using Obviria.Core;

namespace ReefExplorer
{
	[DebuggerDisplay("{FormatteToUser()}")]
	public struct Percent
	{
		public static readonly Percent Zero = Percent.FromPercent01(0);
		public static readonly Percent Hundred = Percent.FromPercent01(1);
		public static readonly Percent MinusHundred = Percent.FromPercent01(-1);

		public double Percent01;

		public static Percent FromPercent0100(
			double percent0100)
		{
			// Example: 25 becomes 0.25.
			return new Percent(percent0100 / 100);
		}

		public static Percent FromPercent01(
			double percent01)
		{
			return new Percent(percent01);
		}

		public static Percent ParseFromFile(
			string str)
		{
			// int.Parse accepts only whole numbers, so the file form holds integer percents.
			// FormatteToFile also truncates, so 0.127 is written as 12 and reads back as 0.12.
			return Percent.FromPercent0100(int.Parse(str));
		}

		Percent(
			double percent01)
		{
			this.Percent01 = percent01;
		}

		public Percent Multiply(
			double value)
		{
			return new Percent(this.Percent01 * value);
		}

		public Percent Add(
			Percent value)
		{
			return new Percent(this.Percent01 + value.Percent01);
		}

		public string FormatteToUser()
		{
			// Example: 0.1234 displays as 12.3%, rounded to one decimal.
			return (Percent01 * 100).ToString("f1") + "%";
		}

		public string FormatteToUserInt()
		{
			// Casting to int truncates toward zero, so -0.057 gives -5, not -6.
			return ((int)(Percent01 * 100)).ToString();
		}

		public string FormatteToFile()
		{
			return ((int)(Percent01 * 100)).ToString();
		}

		public static bool operator <(
			Percent a,
			Percent b)
		{
			return a.Percent01 < b.Percent01;
		}

		public static bool operator >(
			Percent a,
			Percent b)
		{
			return a.Percent01 > b.Percent01;
		}

		public static bool operator <=(
			Percent a,
			Percent b)
		{
			return a.Percent01 <= b.Percent01;
		}

		public static bool operator >=(
			Percent a,
			Percent b)
		{
			return a.Percent01 >= b.Percent01;
		}

		public static Percent operator +(
			Percent a,
			Percent b)
		{
			return Percent.FromPercent01(a.Percent01 + b.Percent01);
		}

		public static Percent operator -(
			Percent a,
			Percent b)
		{
			return Percent.FromPercent01(a.Percent01 - b.Percent01);
		}

		public static Percent operator *(
			Percent a,
			double value)
		{
			return new Percent(a.Percent01 * value);
		}

		public static Percent operator *(
			Percent a,
			Percent b)
		{
			return new Percent(a.Percent01 * b.Percent01);
		}

		public static Percent operator /(
			Percent a,
			double value)
		{
			return new Percent(a.Percent01 / value);
		}

		public Percent Negate()
		{
			return new Percent(-this.Percent01);
		}

		public override bool Equals(
			object obj)
		{
			return obj is Percent && this == (Percent)obj;
		}

		public override int GetHashCode()
		{
			// The hash scales the fraction to ten-thousandths and truncates, so equal fractions
			// always hash alike.
			return (int)(this.Percent01 * 10000);
		}

		public static bool operator ==(
			Percent a,
			Percent b)
		{
			return a.Percent01 == b.Percent01;
		}

		public static bool operator !=(
			Percent a,
			Percent b)
		{
			return !(a == b);
		}

		public bool IsPositive
		{
			get { return this.Percent01 > 0; }
		}

		public bool isNegative
		{
			get { return this.Percent01 < 0; }
		}

		public Percent ThreadholdMinus100100()
		{
			// Example: 1.4 clamps to 1 and -2 clamps to -1. Values inside the range pass through
			// unchanged.
			var val = Percent01;

			if (val < -1)
				val = -1;

			if (val > 1)
				val = 1;

			return new Percent(val);
		}

		public Percent Threadhold0100()
		{
			// Example: -0.2 clamps to 0 and 1.5 clamps to 1.
			var val = Percent01;

			if (val < 0)
				val = 0;

			if (val > 1)
				val = 1;

			return new Percent(val);
		}

		public bool IsBetweenMinus100100
		{
			get { return Percent01 >= -1 && Percent01 <= 1; }
		}

		public Percent Invert()
		{
			// Returns the complement of the fraction: 0.3 gives 0.7, and any value above 1 gives a
			// negative result.
			return new Percent(1 - Percent01);
		}
	}
}
