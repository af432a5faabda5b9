/*
 * Holds one forecast sample for a spot and data model at a date: cloud layers, precipitation,
 * temperatures, wind components, snow, visibility and the 0° level. Wind direction and speed are
 * derived on demand from the VentU and VentV components. ComputeIcon turns the precipitation rate
 * and a weighted cloud figure into a CloudIcon. FillWithFakeData and IsAlmostSame let callers
 * build random samples and compare two samples field by field within fixed tolerances.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Obviria.Core;
using Obviria.CoreUnits;

namespace Obviria.BusinessObjects
{
    /// <summary>
    /// The debugger shows the result of ToDebugString for each instance, so that method must not
    /// throw on a partly filled item.
    /// </summary>
    [DebuggerDisplay("{ToDebugString()}")]
    [Preserve(AllMembers = true)]
    public class WeatherItem
    {
        public DateTime Date { get; set; }
        public DateTime Production { get; set; }
        public int DataModelFID { get; set; }
        public int SpotFID { get; set; }
        public float CloudCover { get; set; }
        public float CloudLow { get; set; }
        public float CloudMiddle { get; set; }
        public float CloudHigh { get; set; }
        /// <summary>
        /// DefaultValue is only metadata read by serializers and designers; it does not assign the
        /// value, so the property still starts at 0 unless set.
        /// </summary>
        [DefaultValue(9999.0)]
        public float CloudConvective { get; set; }
        public float Precipitation { get; set; }
        [DefaultValue(9999.0)]
        public float TemperatureMax { get; set; }
        [DefaultValue(9999.0)]
        public float TemperatureMin { get; set; }
        public float Temperature { get; set; }
        public float VentU { get; set; }
        public float VentV { get; set; }
        [DefaultValue(9999.0)]
        public float SnowDepth { get; set; }
        [DefaultValue(9999.0)]
        public float SnowPrecipitation { get; set; }
        [DefaultValue(9999.0)]
        public float Visibility { get; set; }
        [DefaultValue(9999.0)]
        public float Isotherm0 { get; set; }
        /// <summary>
        /// Values come from the caller's Random, so a seeded instance gives repeatable samples;
        /// clouds fall in [0,100), minimum temperature in [10,15), maximum in [15,20), wind
        /// components in [-10,10) and visibility in [1000,2000).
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
            SnowDepth = (float)(0.0 + ran.NextDouble() * 20.0);
            SnowPrecipitation = (float)(ran.NextDouble() * 0.001);
            Visibility = 1000f + (float)(ran.NextDouble() * 1000.0);
            Isotherm0 = (float)(ran.NextDouble() * 2000.0);
        }
        /// <summary>
        /// Returns false at the first field whose absolute difference exceeds its tolerance. Date,
        /// Production, DataModelFID and SpotFID are not compared. A null other throws
        /// NullReferenceException. A NaN difference never compares greater, so it does not cause
        /// false.
        /// </summary>
        public bool IsAlmostSame(WeatherItem other)
        {
            // For example, CloudCover 50 against 50.8 differs by 0.8 and passes, while 50 against
            // 51.5 fails.
            const float tol_1 = 1.0f;       //cloud
            const float tol_2 = 0.00001f;   //precip
            const float tol_3 = 0.01f;      //temperature
            const float tol4 = 0.001f; //vent

            if (Math.Abs(CloudCover - other.CloudCover) > tol_1)
            {
                return false;
            }
            if (Math.Abs(CloudLow - other.CloudLow) > tol_1)
            {
                return false;
            }
            if (Math.Abs(CloudMiddle - other.CloudMiddle) > tol_1)
            {
                return false;
            }
            if (Math.Abs(CloudHigh - other.CloudHigh) > tol_1)
            {
                return false;
            }
            if (Math.Abs(CloudConvective - other.CloudConvective) > tol_1)
            {
                return false;
            }
            if (Math.Abs(Precipitation - other.Precipitation) > tol_2)
            {
                return false;
            }
            if (Math.Abs(TemperatureMax - other.TemperatureMax) > tol_3)
            {
                return false;
            }
            if (Math.Abs(TemperatureMin - other.TemperatureMin) > tol_3)
            {
                return false;
            }
            if (Math.Abs(Temperature - other.Temperature) > tol_3)
            {
                return false;
            }
            if (Math.Abs(VentU - other.VentU) > tol4)
            {
                return false;
            }
            if (Math.Abs(VentV - other.VentV) > tol4)
            {
                return false;
            }
            // SnowDepth reuses the wind tolerance, Visibility the cloud tolerance, and Isotherm0
            // the temperature tolerance.
            if (Math.Abs(SnowDepth - other.SnowDepth) > tol4)
            {
                return false;
            }
            if (Math.Abs(SnowPrecipitation - other.SnowPrecipitation) > tol_2)
            {
                return false;
            }
            if (Math.Abs(Visibility - other.Visibility) > tol_1)
            {
                return false;
            }
            if (Math.Abs(Isotherm0 - other.Isotherm0) > tol_3)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Atan2 takes VentU as the first argument, so the angle is measured from the V axis toward
        /// U: U=0, V=5 gives 0 rad and U=5, V=0 gives π/2.
        /// </summary>
        public ReefExplorer.Angle WindDir
        {
            get { return ReefExplorer.Angle.FromRad(Math.Atan2(VentU, VentV)); }
        }
        public ReefExplorer.Speed WindSpeed
        {
            // The speed is the vector magnitude in m/s, so U=3 and V=4 gives 5.
            get { return ReefExplorer.Speed.FromMeterSecond(Math.Sqrt(VentV * VentV + VentU * VentU)); }
        }
        public enum CloudIcon
        {
            Sunny,
            Cloudy,
            DoubleCloudy,
            CloudyRainy,
            CloudyRainyLight,
            CloudyRainyShowers,
            CloudyRainyThunder,
            CloudySnowy,
            CloudySunny,
            CloudyThunder,
        }
        public string ToDebugString()
        {
            // Each temperature is wrapped as Celsius so the Temperature type can format it and
            // report whether it is empty.
            Obviria.CoreUnits.Temperature tempMin = Obviria.CoreUnits.Temperature.FromCelcius(TemperatureMin);
            Obviria.CoreUnits.Temperature tempMax = Obviria.CoreUnits.Temperature.FromCelcius(TemperatureMax);
            Obviria.CoreUnits.Temperature temp = Obviria.CoreUnits.Temperature.FromCelcius(Temperature);
            string txtTeperature = "";
            // When both bounds are empty, only the current temperature is shown. Otherwise the
            // text reads min<temp<max.
            if (tempMin.IsEmpty && tempMax.IsEmpty)
            {
                txtTeperature = temp.FormatteForHuman();
            }
            else
            {
                txtTeperature = $"{tempMin.FormatteForHuman()}<{temp.FormatteForHuman()}<{tempMax.FormatteForHuman()}";
            }
            return $"[{DataModelFID}] {DateTimeFormatter.FormatteForHuman(Date, false, false)} Wind:{WindDir.ToText(true, false, false, false)}° {WindSpeed.FormatteForHuman()} {ReefExplorer.PrecipitationRate.FromKgPerM2PerS(Precipitation).FormatteForHuman()} cloud:{CloudCover:0.}% temp:{txtTeperature}";
        }
        /// <summary>
        /// Compute the Icon from data of the forecast
        /// </summary>
        /// <returns></returns>
        public CloudIcon ComputeIcon()
        {
            //--- Cloud
            float cloudPercentage = (CloudLow + CloudMiddle + CloudHigh / 2) / 2.5f;

            //--- Precipitation
            float precip = Precipitation;
            // A no-data precipitation value is treated as zero, so the rate falls into the None
            // branch and the icon depends on cloud alone.
            if (DataMatrix.IsNoData(precip))
            {
                precip = 0;
            }
            ReefExplorer.PrecipitationRate precipitationrate = ReefExplorer.PrecipitationRate.FromKgPerM2PerS(precip);



            // Only the None kind looks at clouds. Light and Moderate map to fixed icons, and any
            // other kind returns CloudyRainyShowers.
            switch (precipitationrate.Kind)
            {
                case ReefExplorer.PrecipitationRate.Kinds.None:
                    // The cloud figure counts high cloud at half weight and divides by 2.5, so all
                    // three layers at 100 give 100. Low 20, middle 10, high 0 gives 12, which lies
                    // between 10 and 33 and yields CloudySunny. CloudCover itself is not used.
                    if (cloudPercentage < 10.0)
                    {
                        return CloudIcon.Sunny;
                    }
                    if (cloudPercentage < 33.0)
                    {
                        return CloudIcon.CloudySunny;
                    }
                    if (cloudPercentage < 66)
                    {
                        return CloudIcon.Cloudy;
                    }
                    return CloudIcon.DoubleCloudy;
                case ReefExplorer.PrecipitationRate.Kinds.Light:
                    return CloudIcon.CloudyRainyLight;
                case ReefExplorer.PrecipitationRate.Kinds.Moderate:
                    return CloudIcon.CloudyRainy;
                default:
                    return CloudIcon.CloudyRainyShowers;
            }
        }
    }
}
