/*
 * Bundles the gridded weather fields for one moment: a mandatory wind pair plus cloud,
 * temperature, precipitation, snow, visibility and Isotherm0 matrices, any of which may be null.
 * FromMatrices pulls each field out of a DataMatrixList by data type and sets Isotherm0 after
 * construction, because the constructor has no parameter for it. It then calls
 * ThrowIfNotConsistent, which requires every present matrix to carry the same Date as the U wind
 * component. GetMatricesForUpload flattens the present fields into one list.
 */
using System;
using System.Collections.Generic;

namespace Obviria.Core
{
    /// <summary>
    /// All fields are public and writable, so consistency holds only as of the last
    /// ThrowIfNotConsistent call.
    /// </summary>
    public class WeatherMatrix
    {
        public WindMatrix Wind;
        public DataMatrix TotalCloud;
        public DataMatrix CloudLow;
        public DataMatrix CloudMiddle;
        public DataMatrix CloudHigh;
        public DataMatrix CloudConvective;
        public DataMatrix TemperatureMin;
        public DataMatrix TemperatureMax;
        public DataMatrix Temperature;
        public DataMatrix Precipitation;
        public DataMatrix SnowDepth;
        public DataMatrix SnowPrecipitation;
        public DataMatrix Visibility;
        public DataMatrix Isotherm0;
        /// <summary>
        /// Isotherm0 is not a parameter and stays null until it is assigned separately.
        /// </summary>
        public WeatherMatrix(WindMatrix wind, DataMatrix totalCloud, DataMatrix temperatureMin, DataMatrix temperatureMax, DataMatrix precipitation, DataMatrix temperature, DataMatrix cloudLow, DataMatrix cloudMiddle, DataMatrix cloudHigh, DataMatrix cloudConvective, DataMatrix snowDepth, DataMatrix snowPrecipitation, DataMatrix visibility)
        {
            this.Wind = wind;
            this.TotalCloud = totalCloud;
            this.TemperatureMin = temperatureMin;
            this.TemperatureMax = temperatureMax;
            this.Precipitation = precipitation;
            this.Temperature = temperature;
            this.CloudLow = cloudLow;
            this.CloudMiddle = cloudMiddle;
            this.CloudHigh = cloudHigh;
            this.CloudConvective = cloudConvective;
            this.SnowDepth = snowDepth;
            this.SnowPrecipitation = snowPrecipitation;
            this.Visibility = visibility;
        }


        /// <summary>
        /// The bundle's date is that of the U wind component, which ThrowIfNotConsistent uses as
        /// the reference for every other field. This getter throws if Wind or WindU is null.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return this.Wind.WindU.Date;
            }
        }


        /// <summary>
        /// Checks the wind pair first, which throws if either component is null or their dates
        /// differ. It then compares each non-null field against WindU's date and throws on the
        /// first mismatch. Null fields are skipped, so a bundle with only wind passes.
        /// </summary>
        public void ThrowIfNotConsistent()
        {
            this.Wind.ThrowIfNotConsistent();

            DateTime firstDate = this.Wind.WindU.Date;

            if (this.TotalCloud != null && firstDate != this.TotalCloud.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.TemperatureMin != null && firstDate != this.TemperatureMin.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.TemperatureMax != null && firstDate != this.TemperatureMax.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.Temperature != null && firstDate != this.Temperature.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.CloudLow != null && firstDate != this.CloudLow.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.CloudMiddle != null && firstDate != this.CloudMiddle.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.CloudHigh != null && firstDate != this.CloudHigh.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.CloudConvective != null && firstDate != this.CloudConvective.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.Precipitation != null && firstDate != this.Precipitation.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.SnowPrecipitation != null && firstDate != this.SnowPrecipitation.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.SnowDepth != null && firstDate != this.SnowDepth.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.Visibility != null && firstDate != this.Visibility.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }

            if (this.Isotherm0 != null && firstDate != this.Isotherm0.Date)
            {
                throw new Exception("WeatherMatrix not consistent");
            }
        }



        /// <summary>
        /// Wind U and V always come first and are added even if null; the present fields follow in
        /// a fixed order. Of the cloud fields only TotalCloud is added; CloudLow, CloudMiddle,
        /// CloudHigh and CloudConvective are not.
        /// </summary>
        public List<DataMatrix> GetMatricesForUpload()
        {
            List<DataMatrix> list = new List<DataMatrix>();
            list.Add(this.Wind.WindU);
            list.Add(this.Wind.WindV);
            if (this.TotalCloud != null)
            {
                list.Add(this.TotalCloud);
            }
            if (this.TemperatureMin != null)
            {
                list.Add(this.TemperatureMin);
            }
            if (this.TemperatureMax != null)
            {
                list.Add(this.TemperatureMax);
            }
            if (this.Precipitation != null)
            {
                list.Add(this.Precipitation);
            }
            if (this.Temperature != null)
            {
                list.Add(this.Temperature);
            }
            if (this.SnowDepth != null)
            {
                list.Add(this.SnowDepth);
            }
            if (this.SnowPrecipitation != null)
            {
                list.Add(this.SnowPrecipitation);
            }
            if (this.Visibility != null)
            {
                list.Add(this.Visibility);
            }
            if (this.Isotherm0 != null)
            {
                list.Add(this.Isotherm0);
            }
            return list;
        }

        /// <summary>
        /// Every field is looked up by its data type, and whatever GetMatrix returns, null
        /// included, is stored as is. Isotherm0 is assigned before the check so its date is
        /// compared too, and an inconsistent set throws instead of returning a bundle.
        /// </summary>
        public static WeatherMatrix FromMatrices(DataMatrixList matrices)
        {
            DataMatrix windU = matrices.GetMatrix(DataTypeAlternatives.VentU);
            DataMatrix windV = matrices.GetMatrix(DataTypeAlternatives.VentV);

            // The wind pair is not checked on its own here; ThrowIfNotConsistent below runs the
            // wind check first.
            WindMatrix wind = new WindMatrix(windU, windV);

            DataMatrix temperatureMin = matrices.GetMatrix(DataTypeAlternatives.TemperatureMin);
            DataMatrix temperatureMax = matrices.GetMatrix(DataTypeAlternatives.TemperatureMax);
            DataMatrix totalCloud = matrices.GetMatrix(DataTypeAlternatives.CloudCoverTotal);
            DataMatrix precipitation = matrices.GetMatrix(DataTypeAlternatives.Precipitation);
            DataMatrix temperature = matrices.GetMatrix(DataTypeAlternatives.Temperature);
            DataMatrix cloudLow = matrices.GetMatrix(DataTypeAlternatives.CloudLow);
            DataMatrix cloudMiddle = matrices.GetMatrix(DataTypeAlternatives.CloudMiddle);
            DataMatrix cloudHigh = matrices.GetMatrix(DataTypeAlternatives.CloudHigh);
            DataMatrix cloudConvective = matrices.GetMatrix(DataTypeAlternatives.CloudConvective);
            DataMatrix snowPrecipitation = matrices.GetMatrix(DataTypeAlternatives.SnowPrecipitation);
            DataMatrix snowDepth = matrices.GetMatrix(DataTypeAlternatives.SnowDepth);
            DataMatrix visibility = matrices.GetMatrix(DataTypeAlternatives.Visibility);
            WeatherMatrix weatherMatrix = new WeatherMatrix(wind, totalCloud, temperatureMin, temperatureMax, precipitation, temperature, cloudLow, cloudMiddle, cloudHigh, cloudConvective, snowDepth, snowPrecipitation, visibility);
            weatherMatrix.Isotherm0 = matrices.GetMatrix(DataTypeAlternatives.Isotherm0);
            weatherMatrix.ThrowIfNotConsistent();
            return weatherMatrix;
        }
    }
}
