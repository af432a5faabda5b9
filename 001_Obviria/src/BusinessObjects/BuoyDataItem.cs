/*
 * Holds timestamped buoy readings such as wave heights, period, peak direction and temperature.
 * BuoyData summarizes a list of them as the range of their H3 values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obviria.Core;


namespace Obviria.BusinessObjects
{
	[DebuggerDisplay("{Date} - H3={H3}m HMax={HMax}m Th3={Th3}s DirPeak={DirPeak}° EtalPeak={EtalPeak}d° Temperature={Temperature}°C")]
	public class BuoyDataItem
	{
		public DateTime Date         { get; set; }
		public float    H3           { get; set; }
		public float    HMax         { get; set; }
		public float    Th3          { get; set; }
		public float    DirPeak      { get; set; }
		public float    EtalPeak     { get; set; }
		public float    Temperature  { get; set; }
	}

	[DebuggerDisplay("{Items.Count} items - Min={MinMaxWaveHeight.Min}, Max={MinMaxWaveHeight.Max}")]
	public class BuoyData
	{
		public List<BuoyDataItem> Items;

		public BuoyData()
		{
			Items = new List<BuoyDataItem>();
		}

		public MinMax MinMaxWaveHeight
		{
			get
			{
				var count = Items.Count;
				// An empty list yields MinMax.Empty without scanning.
				if (count == 0)
					return MinMax.Empty;

				var minimum = float.MaxValue;
				var maximum = float.MinValue;
				var foundValue = false;
				for (int i = 0; i < count; i++)
				{
					var h = Items[i].H3;
					// Zero H3 readings are skipped, so values 0, 1.2 and 2.5 give Min 1.2 and Max
					// 2.5. If every reading is zero, Empty is returned, as for an empty list.
					if (h == 0)
						continue;
					foundValue = true;
					if (h < minimum)
						minimum = h;
					if (h > maximum)
						maximum = h;
				}

				if (!foundValue) return MinMax.Empty;

				return new MinMax(minimum,maximum);

			}
		}

	}
}
