/*
 * Keeps a speed in km/h, converting from m/s or knots on entry. Empty is a marker value checked by
 * IsEmpty. An m/s input equal to DataMatrix's no-data value is stored unchanged as no-data, which
 * FormatteForHuman prints as a dash.
 */
using System.Diagnostics;
using Obviria.Core;

namespace ReefExplorer
{
	[DebuggerDisplay("{FormatteForHuman()}")]
	public struct Speed
	{
		public static readonly Speed Empty = Speed.FromKilometerHour(666.666);	

		public double SpeedKmH;

		public static Speed FromKilometerHour(double speedKmH)
		{
			return new Speed(speedKmH);
		}

		public static Speed FromMeterSecond(double speedMs)
		{

			if (DataMatrix.IsNoData((float)speedMs))
				return new Speed(DataMatrix.NoData);
			
			// Dividing by 0.2777777777 turns m/s into km/h; for example, 10 m/s gives about 36
			// km/h.
			double speedKmH = speedMs / 0.2777777777;

			return new Speed(speedKmH);
		}

		public static Speed FromKnot(double knot)
		{
			// One knot is 1.852 km/h, so 10 knots gives 18.52 km/h.
			double speedKmH = knot * 1.852;


			return new Speed(speedKmH);
		}

		public bool IsEmpty
		{
			get { return this.SpeedKmH == 666.666; }
		}

		Speed(double speedKmH)
		{
			this.SpeedKmH = speedKmH;
		}

		public Speed Multiply(
			double value)
		{
			return Speed.FromKilometerHour(this.SpeedKmH * value);
		}

		public static Speed operator *(Speed a, double value)
		{
			return a.Multiply(value);
		}


		public static Speed operator /(Speed a, double value)
		{
			// Division multiplies by the reciprocal, so dividing by zero gives an infinite or NaN
			// speed instead of throwing.
			return a.Multiply(1.0 / value);
		}

		public static double operator /(Speed a, Speed b)
		{
			// Returns the unitless ratio of two speeds, computed from their km/h values.
			return a.SpeedKmH / b.SpeedKmH;
		}

		public string FormatteForHuman()
		{
			if (DataMatrix.IsNoData((float)this.SpeedKmH))
				return "-";

			return string.Format("{0:0.0}km/h", SpeedKmH);
		}
	}
}
