/*
 * Maps between PimapLevel values and approximate pixel sizes through one table indexed by the
 * integer value of the level. The table's sizes descend from 1200 m to 15 m after an Empty first
 * entry.
 */
using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
	public static class PimapLevelTool
	{
		/// <summary>
		/// The average pixel sizes for all levels
		/// </summary>
		private static PixelScale[] _PixelScales = new PixelScale[]
		{
			PixelScale.Empty,
			PixelScale.FromMeter(1200),
			PixelScale.FromMeter(600),
			PixelScale.FromMeter(300),
			PixelScale.FromMeter(150),
			PixelScale.FromMeter(75),
			PixelScale.FromMeter(32),
			PixelScale.FromMeter(15),
		};

		/// <summary>
		/// Tries levels from LevelMin up to Level7 and returns the first whose table entry the
		/// given size reaches or exceeds, falling back to Level7. Among the metric entries, a size
		/// of 200 m fails against 1200, 600 and 300 and passes first at 150.
		/// </summary>
		public static PimapLevel GetPimapLevelFromPixelSize(PixelScale pixelSize)
		{
			var target = PimapLevel.Level7;
			for (var  i = PimapLevel.LevelMin; i <= PimapLevel.Level7; i++)
			{
				if (pixelSize >= _PixelScales[(int) i])
				{
					target = i;
					break;
				}
			}
			return target;
		}

		public static PixelScale GetPixelSizeFromPimapLevel(PimapLevel level)
		{
			// The integer value of the level indexes the table directly, so it must lie between 0
			// and 7.
			return _PixelScales[(int) level];
		}
	}
}
