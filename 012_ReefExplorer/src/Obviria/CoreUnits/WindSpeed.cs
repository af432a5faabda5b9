/*
 * Holds a wind speed in meters per second, built from m/s, km/h or a Speed. It maps the speed to a
 * Beaufort number through a table of ascending thresholds.
 */
using ReefExplorer;
using Obviria.Core;

namespace Obviria.CoreUnits
{
	public struct WindSpeed
	{

		/// <summary>
		/// http://www.pogodaiklimat.ru/wind.php
		/// </summary>
		static float[] _BeaufortToMs = new float[]
			{
				0.0f,
				0.3f,
				2.1f,
				3.6f,
				6.7f,
				9.4f,
				12.1f,
				15.4f,
				18.8f,
				22.7f,
				26.6f,
				31.2f,
				35.7f,
				1000f
			};

		public static readonly WindSpeed Empty = FromMeterPerSecond(666.666f);

		public float MeterPerSecond;

		public static WindSpeed FromMeterPerSecond(float ms)
		{
			return new WindSpeed(ms);
		}

		public static WindSpeed FromKmh(float kmh)
		{
			// Multiplying km/h by 0.2777777 gives m/s; for example, 36 km/h gives about 10 m/s.
			return new WindSpeed((float)(kmh * 0.2777777));
		}

		public static WindSpeed FromSpeed(
			Speed speed)
		{
			if (speed.IsEmpty)
				return Empty;

			return new WindSpeed((float)(speed.SpeedKmH * 0.2777777));
		}

		public bool IsEmpty
		{
			get { return this.MeterPerSecond == 666.666f; }
		}

		WindSpeed(
			float ms)
		{
			this.MeterPerSecond = ms;
		}

		public int Beaufort
		{
			get
			{
				int ret = 0;

				int maxBeaufort = _BeaufortToMs.Length;
				// The loop stops at the first threshold above the speed and returns the index
				// before it. For 5 m/s it stops at index 4 (6.7) and gives 3, while a negative
				// speed stops at index 0 and gives -1.
				for (ret = 0; ret < maxBeaufort; ret++)
				{
					if (_BeaufortToMs[ret] > this.MeterPerSecond)
						break;
				}

				return ret - 1;
			}
		}
	}
}
