/*
 * Holds one forecast step for one spot and data model: cloud layers in percent, precipitation,
 * temperatures, and wind as zonal (VentU) and meridional (VentV) components. WindDir and WindSpeed
 * turn the two components into a direction and a speed. ComputeIcon reduces cloud cover and
 * precipitation to a single icon. ToDebugString formats the values for the debugger display.
 * IsAlmostSame compares two steps within per-field tolerances.
 */
using System;
using System.Diagnostics;
using ReefExplorer;
using Obviria.Core;
using Obviria.CoreUnits;

namespace Obviria.BusinessObjects
{
    [System.Diagnostics.DebuggerDisplay("{ToDebugString()}")]
    public class WeatherItem
    {
        /// <summary>
        /// ComputeIcon only returns Sunny, CloudySunny, Cloudy, DoubleCloudy, CloudyRainy and
        /// CloudyRainyShowers; the remaining values are not produced by that method.
        /// </summary>
        public enum CloudIcon
        {
            Sunny,
            Cloudy,
            DoubleCloudy,
            CloudyRainy,
            CloudyRainyShowers,
            CloudyRainyThunder,
            CloudySnowy,
            CloudySunny,
            CloudyThunder
        }

        public DateTime Date { get; set; }
        public DateTime Production { get; set; }
        public int DataModelFID { get; set; }
        public int SpotFID { get; set; }
        public float CloudCover { get; set; }
        public float CloudLow { get; set; }
        public float CloudMiddle { get; set; }
        public float CloudHigh { get; set; }
        public float CloudConvective { get; set; }
        public float Precipitation { get; set; }        // rain mm
        public float TemperatureMax { get; set; }
        public float TemperatureMin { get; set; }
        public float Temperature { get; set; }
        public float VentU { get; set; }        // wind zonal     > 0=west > 270°
        public float VentV { get; set; }        // wind meridional > 0=south > 180°



        /// <summary>
        /// Fills random values: cloud fields in 0–100, precipitation in 0–0.001, TemperatureMax in
        /// 15–20, TemperatureMin in 10–15, Temperature in 10–20, and each wind component in -10 to
        /// 10; Date, Production and the FIDs are left unchanged.
        /// </summary>
        public void FillWithFakeData(Random ran)
        {
            CloudCover = (float)(ran.NextDouble() * 100.0);
            CloudLow = (float)(ran.NextDouble() * 100.0);
            CloudMiddle = (float)(ran.NextDouble() * 100.0);
            CloudHigh = (float)(ran.NextDouble() * 100.0);
            CloudConvective = (float)(ran.NextDouble() * 100.0);
            Precipitation = (float)(ran.NextDouble() * 0.001);
            TemperatureMax = (float)(15.0 + ran.NextDouble() * 5.0);
            TemperatureMin = (float)(10.0 + ran.NextDouble() * 5.0);
            Temperature = (float)(10.0 + ran.NextDouble() * 10.0);
            VentU = (float)(-10.0 + ran.NextDouble() * 20.0);
            VentV = (float)(-10.0 + ran.NextDouble() * 20.0);
        }

        /// <summary>
        /// Returns false at the first field whose absolute difference exceeds its tolerance: 1
        /// point for the cloud fields, 0.00001 for precipitation, 0.01 degree for the temperatures
        /// and 0.001 for the wind components. Date, Production and the FIDs are not compared, and a
        /// null other throws NullReferenceException.
        /// </summary>
        public bool IsAlmostSame(WeatherItem other)
        {
            Single delta = 1F;                   // pourcentage
            Single deltaTemperature = 0.00001F;
            Single deltaDegres = 0.01F;          // in degres celcius
            Single deltaWind = 0.001F;

            if (Math.Abs(CloudCover - other.CloudCover) > delta)
            {
                return false;
            }
            if (Math.Abs(CloudLow - other.CloudLow) > delta)
            {
                return false;
            }
            if (Math.Abs(CloudMiddle - other.CloudMiddle) > delta)
            {
                return false;
            }
            if (Math.Abs(CloudHigh - other.CloudHigh) > delta)
            {
                return false;
            }
            if (Math.Abs(CloudConvective - other.CloudConvective) > delta)
            {
                return false;
            }
            if (Math.Abs(Precipitation - other.Precipitation) > deltaTemperature)
            {
                return false;
            }
            if (Math.Abs(TemperatureMax - other.TemperatureMax) > deltaDegres)
            {
                return false;
            }
            if (Math.Abs(TemperatureMin - other.TemperatureMin) > deltaDegres)
            {
                return false;
            }
            if (Math.Abs(Temperature - other.Temperature) > deltaDegres)
            {
                return false;
            }
            if (Math.Abs(VentU - other.VentU) > deltaWind)
            {
                return false;
            }

            if (Math.Abs(VentV - other.VentV) > deltaWind)
            {
                return false;
            }

            return true;
        }

        // sens de rotation découle de Math.Atan2()
        public Angle WindDir => Angle.FromRad(Math.Atan2(VentU, VentV));
        /// <summary>
        /// Magnitude of the two components in metres per second; for example, VentU 3 and VentV 4
        /// give 5 m/s.
        /// </summary>
        public Speed WindSpeed => Speed.FromMeterSecond(Math.Sqrt(VentV * VentV + VentU * VentU));

        /// <summary>
        /// Used by the DebuggerDisplay attribute; it converts direction and speed back into unit
        /// objects so their own formatters produce the text.
        /// </summary>
        public string ToDebugString()
        {
            Obviria.CoreUnits.Temperature tempMin = Obviria.CoreUnits.Temperature.FromCelcius(TemperatureMin);
            Obviria.CoreUnits.Temperature tempMax = Obviria.CoreUnits.Temperature.FromCelcius(TemperatureMax);
            Obviria.CoreUnits.Temperature temp = Obviria.CoreUnits.Temperature.FromCelcius(Temperature);

            string textTemp2;
            // When neither bound is set, only the current temperature is shown; otherwise the text
            // reads min<temp<max.
            if (tempMin.IsEmpty && tempMax.IsEmpty)
            {
                textTemp2 = temp.FormatteForHuman();
            }
            else
            {
                textTemp2 = tempMin.FormatteForHuman() + "<" + temp.FormatteForHuman() + "<" + tempMax.FormatteForHuman();
            }

            string text = $"[{DataModelFID}] {DateTimeFormatter.FormatteForHuman(Date)} Wind:{ReefExplorer.Angle.FromRad(WindDir.AngleRad).ToText()}° {Speed.FromKilometerHour(WindSpeed.SpeedKmH).FormatteForHuman()} {PrecipitationRate.FromKgPerM2PerS(Precipitation).FormatteForHuman()} cloud:{CloudCover:0.}% temp:{textTemp2}";
            return text;
        }

        /// <summary>
        /// The precipitation kind is checked first, and cloud cover only matters when the kind is
        /// Dry.
        /// </summary>
        public CloudIcon ComputeIcon()
        {
            // The high layer counts half, and the weights sum to 2.5, so the result stays in 0–100
            // when each layer is in 0–100. For example, Low 20, Middle 30 and High 40 give
            // (20+30+20)/2.5 = 28.
            float LowMiddleHigh = (CloudLow + CloudMiddle + CloudHigh / 2.0F) / 2.5F;

            float precip = Precipitation;
            // A no-data marker is treated as zero precipitation, so the marker value does not
            // reach the rate classification.
            if (DataMatrix.IsNoData(precip))
            {
                precip = 0;
            }

            // Dividing by 3600 turns a per-hour amount into the per-second rate that
            // FromKgPerM2PerS takes.
            var pr = PrecipitationRate.FromKgPerM2PerS(precip / 3600.0F);
            CloudIcon icon;

            switch (pr.Kind)
            {
                case PrecipitationRate.Kinds.Dry:
                    // The thresholds are 10, 33 and 66. With the 28 of the example above, a dry
                    // step gets CloudySunny.
                    if (LowMiddleHigh < 10)
                    {
                        icon = CloudIcon.Sunny;
                    }
                    else if (LowMiddleHigh < 33)
                    {
                        icon = CloudIcon.CloudySunny;
                    }
                    else if (LowMiddleHigh < 66)
                    {
                        icon = CloudIcon.Cloudy;
                    }
                    else
                    {
                        icon = CloudIcon.DoubleCloudy;
                    }
                    break;

                case PrecipitationRate.Kinds.DriseOrSnowGrains:
                case PrecipitationRate.Kinds.Light:
                    icon = CloudIcon.CloudyRainy;
                    break;

                case PrecipitationRate.Kinds.Violent:
                // Violent, and any kind not listed above, give the showers icon.
                default:
                    icon = CloudIcon.CloudyRainyShowers;
                    break;
            }

            return icon;
        }
    }

}
