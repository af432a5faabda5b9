/*
 * Maps a temperature to a colour by looking it up in one of two fixed colour tables. Air and
 * generic temperatures are scaled linearly to a ratio between 0 and 1, clamped, and rounded to the
 * nearest index of the 61-entry air table, which runs from the first colour (index 0) to the last
 * (index 60); the colour then takes the caller's alpha. Water temperatures index the 57-entry
 * water table directly, one entry per 0.25 degrees, and can optionally blend between neighbouring
 * entries. Every method catches any exception, such as an index outside the table, and returns
 * white instead. The tables are static and only read, so the methods share no changing state and
 * need no call order.
 */
using Microsoft.VisualBasic;
using System;
using System.Linq;
using GenDrawing;

namespace Obviria.WidgetImageFactory
{
    public class TemperatureColorServer
    {
        // "青黒" to "都会" to "黄漸" to "赤薄" to "赤黑"


        public static GenColor GetAirTemperatureColor(float airTemperature, byte alpha)
        {
            GenColor ret;
            try
            {
                float aMin = 0;
                float aMax = 30;

                // The range 0 to 30 maps onto the whole table, so 15 degrees gives a ratio of 0.5.
                float ratio = (airTemperature - aMin) / (aMax - aMin);
                // Clamping keeps the index within 0..60, so temperatures below 0 or above 30 take
                // the first or last colour.
                if (ratio < 0)
                    ratio = 0;
                if (ratio > 1)
                    ratio = 1;

                // With 61 entries, each index step covers 0.5 degrees: 15 degrees gives 0.5 * 60 =
                // 30, which is index 30, (253, 243, 2). Math.Round uses round-half-to-even by
                // default, so a product of exactly 2.5 gives index 2 and 3.5 gives index 4.
                int indRatio = (int)Math.Round(ratio * (_AirColorTable.Count() - 1));

                ret = _AirColorTable[indRatio];
                // Keeps the table's red, green and blue values and replaces alpha with the
                // caller's value.
                ret = GenColor.FromArgb(alpha, ret.R, ret.G, ret.B);
            }
            catch
            {
                // Any exception in the lookup ends here, and the caller gets white instead of an
                // error.
                ret = GenColor.White;
            }


            return ret;
        }

        public static GenColor GetWaterTemperatureColor(float waterTemperature, bool interpolation)
        {
            GenColor ret;
            try
            {
                // Each entry covers 0.25 degrees, and the cast truncates toward zero: 3.6 / 0.25 =
                // 14.4, which gives index 14. Inputs just below zero, down to -0.25, also truncate
                // to index 0. Lower inputs give a negative index, and inputs of 14.25 or more give
                // an index past 56. Both cases throw, and the catch returns white.
                int number = (int)(waterTemperature / 0.25f);
                ret = _WaterColorTable[number];

                // Without interpolation, the result is the entry for the step at or below the
                // temperature.
                if (!interpolation)
                    return ret;

                // Interpolation

                float intermediate = waterTemperature / 0.25f;
                number = (int)intermediate;
                // rem is the fraction of the way through the step: for 3.6 it is 0.4, so the blend
                // takes 40% of entry 15 and 60% of entry 14.
                float rem = intermediate - number;
                float rem_compliment = 1 - rem;

                // This read needs entry number + 1 to exist. At index 56, the last entry, it
                // throws, and the catch returns white.
                GenColor color1 = _WaterColorTable[number + 1];
                GenColor color0 = _WaterColorTable[number];

                float r_interpolated = rem * color1.R + rem_compliment * color0.R;
                float g_interpolated = rem * color1.G + rem_compliment * color0.G;
                float b_interpolated = rem * color1.B + rem_compliment * color0.B;

                // The byte casts drop the fractional part of each blended channel. No alpha is
                // passed here, unlike in the air methods.
                ret = GenColor.FromArgb((byte)r_interpolated, (byte)g_interpolated, (byte)b_interpolated);
            }
            catch
            {
                ret = GenColor.White;
            }

            return ret;
        }

        /// <summary>
        /// Uses the same clamped ratio and the same air table as GetAirTemperatureColor, but the
        /// range comes from the caller's min and max instead of 0 to 30.
        /// </summary>
        public static GenColor GetAnyTemperatureColor(float airTemperature, float min, float max, byte alpha)
        {

            GenColor ret;
            try
            {
                // Example: with min 10 and max 20, a value of 12.5 gives a ratio of 0.25 and index
                // 15, (2, 194, 203). If max equals min, float division gives infinity instead of
                // throwing, so a value above min clamps to the last colour and a value below min
                // clamps to the first. If max is below min, the colour order is reversed.
                float ratio = (airTemperature - min) / (max - min);
                if (ratio < 0)
                    ratio = 0;
                if (ratio > 1)
                    ratio = 1;

                int indRatio = (int)Math.Round(ratio * (_AirColorTable.Count() - 1));

                ret = _AirColorTable[indRatio];
                ret = GenColor.FromArgb(alpha, ret.R, ret.G, ret.B);
            }
            catch
            {
                ret = GenColor.White;
            }
            return ret;
        }


        // From lowest to high
        private static GenColor[] _WaterColorTable = new GenColor[]
        {
            // ........0.0
            GenColor.FromArgb(212, 6, 222),

            GenColor.FromArgb(180, 0, 232),
            GenColor.FromArgb(110, 0, 244),
            GenColor.FromArgb(50, 20, 252),

            // ........1.0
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
            GenColor.FromArgb(80, 50, 50)
        };

        // From low to high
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
            GenColor.FromArgb(169, 25, 0)
        };

    }
}
