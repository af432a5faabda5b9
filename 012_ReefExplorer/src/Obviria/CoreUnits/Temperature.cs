/*
 * Stores a temperature in Celsius, converting from Kelvin on entry and back to Kelvin on request.
 * Its Empty marker is DataMatrix's no-data value, so a no-data Kelvin input stays no-data and
 * formats as a dash.
 */
using System.Diagnostics;
using Obviria.Core;

namespace Obviria.CoreUnits
{
	[DebuggerDisplay("{FormatteForHuman()}")]
	public struct Temperature
	{
		public static readonly Temperature Empty = Temperature.FromCelcius(DataMatrix.NoData);
		public static readonly Temperature Zero = Temperature.FromCelcius(0);

		public float Celcius;

		public static Temperature FromCelcius(float celcius)
		{
			return new Temperature(celcius);
		}

		public static Temperature FromKelvin(float kelvin)
		{
			if (DataMatrix.IsNoData(kelvin))
				return new Temperature(DataMatrix.NoData);

			// Example: 300 K becomes 26.85 °C. ToKelvin adds the same 273.15 back.
			return new Temperature(kelvin - 273.15f);
		}

		Temperature(float celcius)
		{
			this.Celcius = celcius;
		}

		public float ToKelvin()
		{
			return this.Celcius + 273.15f;
		}

		public bool IsEmpty
		{
			get { return this.Celcius == Empty.Celcius; }
		}

		public string FormatteForHuman()
		{
			if (DataMatrix.IsNoData(this.Celcius))
				return "-";

			return string.Format("{0:0.0}°C", this.Celcius);
		}
	}
}
