/*
 * Rates wind against a fixed offshore heading given at construction. GetWindOffShore classifies
 * the angle between the wind and that heading. GetWindQuality turns the class and the Beaufort
 * force into a score from 0 to 1, GetWindColor buckets the score into three colours, and
 * WindColorToWindColor maps a bucket to a drawing colour.
 */
using System;

using GenDrawing;
using ReefExplorer;
using Obviria.CoreUnits;

namespace Obviria.BusinessObjects
{
    public class VentCalculateur
    {
        private Angle _OffshoreWindHeading;

        public VentCalculateur(Angle offshoreWindHeading)
        {
            _OffshoreWindHeading = offshoreWindHeading;
        }

        public WindOffShore GetWindOffShore(Angle windHeading)
        {
            // Cosine of the difference: 0 to 0.2 inclusive is side-shore, about 78.5° to 90°
            // either side of the offshore heading. Above 0.2 is offshore and negative is onshore,
            // so the same heading gives 1 (offshore) and the opposite heading gives -1 (onshore).
            double val = Math.Cos((windHeading - _OffshoreWindHeading).AngleRad);
            if (val <= 0.2 && val >= -0)
            {
                return WindOffShore.SideShore;
            }
            if (val > 0)
            {
                return WindOffShore.OffShore;
            }
            return WindOffShore.OnShore;
        }

        public enum WindColor
        {
            Yellow,
            Orange,
            Red
        }
        /// <summary>
        /// Side-shore at Beaufort 2 scores 0.6 and is yellow, while onshore at Beaufort 4 scores 0
        /// and is red.
        /// </summary>
        public WindColor GetWindColor(Angle windHeading, WindSpeed forceVent)
        {
            float quality = GetWindQuality(windHeading, forceVent);

            WindColor color;
            if (quality >= 0.6)
            {
                color = WindColor.Yellow;
            }
            else if (quality <= 0.2)
            {
                color = WindColor.Red;
            }
            else
            {
                color = WindColor.Orange;
            }

            return color;
        }

        /// <summary>
        /// Any value outside the three enum members falls back to black.
        /// </summary>
        public static GenColor WindColorToWindColor(WindColor windColor)
        {
            GenColor result;

            switch (windColor)
            {
                case WindColor.Yellow:
                    result = GenColor.FromArgb(178, 254, 233, 50);
                    break;
                case WindColor.Orange:
                    result = GenColor.FromArgb(255, 255, 128, 38);
                    break;
                case WindColor.Red:
                    result = GenColor.FromArgb(255, 252, 27, 43);
                    break;
                default:
                    result = GenColor.Black;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Offshore never scores below 0.95, while side-shore and onshore fall as Beaufort rises,
        /// down to 0.2 and 0.
        /// </summary>
        public float GetWindQuality(Angle windHeading, WindSpeed forceVent)
        {
            int beaufort = forceVent.Beaufort;

            switch (GetWindOffShore(windHeading))
            {
                case WindOffShore.SideShore:
                    if (beaufort < 2) return 0.8f;
                    if (beaufort < 3) return 0.6f;
                    if (beaufort < 4) return 0.4f;
                    return 0.2f;
                case WindOffShore.OffShore:
                    if (beaufort > 3) return 1.0f;
                    return 0.95f;
                case WindOffShore.OnShore:
                    if (beaufort < 1) return 0.7f;
                    if (beaufort < 2) return 0.6f;
                    if (beaufort < 3) return 0.5f;
                    if (beaufort < 4) return 0.2f;
                    return 0;
                default:
                    return 0;
            }
        }
    }
}
