/*
 * Maps an air temperature in degrees Celsius to a color from a fixed lookup table. It clamps the
 * reading to the 0–30 range and picks the nearest of the evenly spaced table entries. The caller's
 * alpha is then applied to that entry's RGB values. Any exception inside the lookup yields
 * GenColor.White instead of propagating. The tables and the method are all static, so callers use
 * the class without creating an instance.
 */
using System;
using System.Linq;
using GenDrawing;

namespace Obviria.WidgetImageFactory
{
    public class TemperatureColorServer
    {
        /// <summary>
        /// Runs from purple through blues, greens, yellow and orange into darkening reds. Later
        /// colors repeat in runs of two, four or eight, so several neighbouring indices share one
        /// color. Entries are built with the three-argument FromArgb, so none carries a caller's
        /// alpha.
        /// </summary>
        private static GenColor[] _WaterColorTable = new GenColor[]
        {
            GenColor.FromArgb(212, 6, 222),

            GenColor.FromArgb(180, 0, 232),
            GenColor.FromArgb(110, 0, 244),
            GenColor.FromArgb(50, 20, 252),

            GenColor.FromArgb(0, 105, 255),
            GenColor.FromArgb(0, 145, 255),
            GenColor.FromArgb(0, 205, 255),
            GenColor.FromArgb(0, 245, 240),
            GenColor.FromArgb(0, 255, 183),
            GenColor.FromArgb(0, 255, 117),

            GenColor.FromArgb(55, 255, 0),
            GenColor.FromArgb(55, 255, 0),
            GenColor.FromArgb(150, 255, 0),
            GenColor.FromArgb(150, 255, 0),
            GenColor.FromArgb(200, 255, 0),
            GenColor.FromArgb(200, 255, 0),
            GenColor.FromArgb(240, 230, 0),
            GenColor.FromArgb(240, 230, 0),
            GenColor.FromArgb(255, 180, 0),
            GenColor.FromArgb(255, 180, 0),

            GenColor.FromArgb(255, 118, 0),
            GenColor.FromArgb(255, 118, 0),
            GenColor.FromArgb(255, 118, 0),
            GenColor.FromArgb(255, 118, 0),

            GenColor.FromArgb(240, 60, 0),
            GenColor.FromArgb(240, 60, 0),
            GenColor.FromArgb(240, 60, 0),
            GenColor.FromArgb(240, 60, 0),

            GenColor.FromArgb(220, 25, 25),
            GenColor.FromArgb(220, 25, 25),
            GenColor.FromArgb(220, 25, 25),
            GenColor.FromArgb(220, 25, 25),

            GenColor.FromArgb(200, 30, 30),
            GenColor.FromArgb(200, 30, 30),
            GenColor.FromArgb(200, 30, 30),
            GenColor.FromArgb(200, 30, 30),
            GenColor.FromArgb(200, 30, 30),
            GenColor.FromArgb(200, 30, 30),
            GenColor.FromArgb(200, 30, 30),
            GenColor.FromArgb(200, 30, 30),

            GenColor.FromArgb(150, 50, 50),
            GenColor.FromArgb(150, 50, 50),
            GenColor.FromArgb(150, 50, 50),
            GenColor.FromArgb(150, 50, 50),
            GenColor.FromArgb(150, 50, 50),
            GenColor.FromArgb(150, 50, 50),
            GenColor.FromArgb(150, 50, 50),
            GenColor.FromArgb(150, 50, 50),

            GenColor.FromArgb(120, 50, 50),
            GenColor.FromArgb(120, 50, 50),
            GenColor.FromArgb(120, 50, 50),
            GenColor.FromArgb(120, 50, 50),
            GenColor.FromArgb(120, 50, 50),
            GenColor.FromArgb(120, 50, 50),
            GenColor.FromArgb(120, 50, 50),
            GenColor.FromArgb(120, 50, 50),

            GenColor.FromArgb(80, 50, 50),
        };

        // Note: RGB
        private static GenColor[] _AirColorTable = new GenColor[]
        {
            GenColor.FromArgb(4, 116, 139),
            GenColor.FromArgb(2, 116, 139),
            GenColor.FromArgb(3, 117, 137),
            GenColor.FromArgb(1, 116, 136),

            GenColor.FromArgb(1, 125, 143),
            GenColor.FromArgb(1, 128, 148),
            GenColor.FromArgb(1, 133, 150),
            GenColor.FromArgb(1, 142, 157),
            GenColor.FromArgb(2, 141, 157),
            GenColor.FromArgb(2, 150, 165),

            GenColor.FromArgb(2, 155, 171),
            GenColor.FromArgb(1, 159, 172),
            GenColor.FromArgb(2, 176, 186),
            GenColor.FromArgb(5, 175, 185),
            GenColor.FromArgb(2, 185, 193),
            GenColor.FromArgb(2, 194, 203),
            GenColor.FromArgb(2, 201, 209),
            GenColor.FromArgb(4, 219, 220),
            GenColor.FromArgb(1, 220, 221),
            GenColor.FromArgb(0, 232, 234),

            GenColor.FromArgb(0, 240, 241),
            GenColor.FromArgb(27, 241, 215),
            GenColor.FromArgb(52, 242, 193),
            GenColor.FromArgb(79, 243, 167),
            GenColor.FromArgb(110, 247, 137),
            GenColor.FromArgb(146, 248, 105),
            GenColor.FromArgb(180, 250, 71),
            GenColor.FromArgb(203, 252, 48),
            GenColor.FromArgb(230, 254, 26),
            GenColor.FromArgb(254, 242, 0),

            GenColor.FromArgb(253, 243, 2),
            GenColor.FromArgb(252, 235, 4),
            GenColor.FromArgb(254, 221, 2),
            GenColor.FromArgb(254, 220, 1),
            GenColor.FromArgb(254, 214, 3),
            GenColor.FromArgb(254, 199, 2),
            GenColor.FromArgb(253, 194, 1),
            GenColor.FromArgb(253, 188, 1),
            GenColor.FromArgb(254, 174, 2),
            GenColor.FromArgb(255, 174, 1),

            GenColor.FromArgb(254, 167, 1),
            GenColor.FromArgb(255, 158, 1),
            GenColor.FromArgb(255, 139, 2),
            GenColor.FromArgb(255, 139, 2),
            GenColor.FromArgb(253, 132, 2),
            GenColor.FromArgb(254, 127, 1),
            GenColor.FromArgb(252, 120, 4),
            GenColor.FromArgb(244, 109, 2),
            GenColor.FromArgb(244, 109, 1),
            GenColor.FromArgb(233, 97, 1),

            GenColor.FromArgb(233, 97, 1),
            GenColor.FromArgb(228, 91, 1),
            GenColor.FromArgb(217, 79, 1),
            GenColor.FromArgb(217, 78, 2),
            GenColor.FromArgb(202, 61, 1),
            GenColor.FromArgb(197, 55, 1),
            GenColor.FromArgb(196, 55, 2),
            GenColor.FromArgb(187, 44, 2),
            GenColor.FromArgb(188, 43, 4),
            GenColor.FromArgb(181, 37, 3),

            GenColor.FromArgb(169, 25, 0),
        };

        /// <summary>
        /// Returns the table color for the temperature with the given alpha. Readings below 0 get
        /// the first entry and readings above 30 get the last.
        /// </summary>
        public static GenColor GetAirTemperatureColor(float airTemperature, byte alpha)
        {
            GenColor result;

            try
            {
                float minValue = 0; // 0 celcius
                float maxValue = 30; // 30 celcius

                // Normalises the reading to a fraction of the 0–30 span. For example, 7.5 gives
                // 0.25 and -5 gives about -0.17 before clamping.
                var percent = (airTemperature - minValue) / (maxValue - minValue);

                // Clamps below so cold readings map to index 0 rather than a negative index. NaN
                // passes both checks, since every comparison with NaN is false.
                if (percent < 0.0f)
                {
                    percent = 0.0f;
                }

                // Clamps above so anything over 30 maps to the last entry instead of running past
                // the end of the array.
                if (percent > 1)
                {
                    percent = 1;
                }

                // The air table has 61 entries, so the fraction spans indices 0 to 60, one entry
                // per half degree. For example, 15 degrees gives 0.5 × 60 = 30. Math.Round with no
                // mode argument rounds an exact half to the even index.
                int color_index = (int)Math.Round(percent * (_AirColorTable.Count() - 1));

                // For 15 degrees, index 30 picks (253, 243, 2).
                result = _AirColorTable[color_index];

                // Rebuilds the color from its R, G and B so the caller's alpha replaces the table
                // entry's own.
                result = GenColor.FromArgb(alpha, result.R, result.G, result.B);
            }
            catch
            {
                // On any exception the fallback is GenColor.White as it stands, so the requested
                // alpha is not applied.
                result = GenColor.White;
            }

            return result;
        }
    }
}
