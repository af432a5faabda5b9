/*
 * Builds the water temperature widget for a spot from the water temperature DAL. It reads the
 * latest temperature for display, then loads a series running from 7 days before to 4 days after
 * the current Paris midnight. From that series it derives three 24-hour averages: past, current
 * and future. The differences between them give the change over the last 7 days and the expected
 * change over the next 4 days. The whole series is copied into Temperatures for charting. Any
 * failure, including missing or stale data, makes CreateFromSurfSpot return null instead of a
 * partial model.
 */
using Newtonsoft.Json;
using Obviria.CoreUnits;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.DAL;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Obviria.WebSite.MVC.Models
{
    [Preserve(AllMembers = true)]
    public class WaterTemperatureWidgetViewModel
    {
        /// <summary>
        /// 12.4°C for example
        /// </summary>
        public string WaterTemperatureText { get; set; }
        public float WaterTemperatureValue { get; set; }
        public float WaterTemperatureDeltaSince7Days { get; set; }
        public float WaterTemperatureDeltaWithin4days { get; set; }


        /// <summary>
        /// Integer part of <see cref="WaterTemperatureValue"/>, in string format
        /// </summary>
        public string WaterTemperatureBigPart
        {
            get
            {
                // A cast truncates toward zero, so 12.9 gives "12".
                return ((int)this.WaterTemperatureValue).ToString();
            }
        }

        public string WaterTemperatureSmallPart
        {
            get
            {
                int v = (int)this.WaterTemperatureValue;
                // Truncates the first decimal instead of rounding, so 12.27 gives ".2°". The
                // decimal conversion lets 12.2f yield exactly 2 tenths.
                int w = (int)(((decimal)this.WaterTemperatureValue - v) * 10);
                return $".{w}°";
            }
        }

        public string WaterTemperatureTextNoUnit
        {
            get
            {
                return $"{WaterTemperatureValue:0.0}";

            }

        }

        public string WaterTemperatureDeltaSince7DaysText
        {
            get
            {
                return $"{WaterTemperatureDeltaSince7Days:0.0}°";

            }

        }


        public string WaterTemperatureUnit
        {
            get
            {
                return "°C";
            }
        }



        public List<DateAndTemperature> Temperatures { get; set; }

        /// <summary>
        /// Fixed-seed sample of 48 hourly points going back from now, each between 13 and 14 °C,
        /// with fixed deltas of +1.1 and +0.4.
        /// </summary>
        public static WaterTemperatureWidgetViewModel FromFake()
        {
            List<DateAndTemperature> v = new List<DateAndTemperature>();
            Random r = new Random(10);
            for (int i = 0; i < 48; i++)
            {
                DateTime d = DateTime.UtcNow - new TimeSpan(i, 0, 0);
                float temperature = (float)(r.NextDouble() + 13.0);
                v.Add(new DateAndTemperature()
                {
                    Epoch = SuperDate.ToEpoch(d),
                    TemperatureCelcius = temperature
                });
            }

            return new WaterTemperatureWidgetViewModel()
            {
                Temperatures=v,
                WaterTemperatureDeltaSince7Days = +1.1f,
                WaterTemperatureDeltaWithin4days = +0.4f,
                WaterTemperatureText = "12.2°C",
                WaterTemperatureValue = 12.2f
            };
        }

        /// <summary>
        /// Returns null instead of throwing when the JSON cannot be deserialized.
        /// </summary>
        public static WaterTemperatureWidgetViewModel FromJSon(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<WaterTemperatureWidgetViewModel>(json);
            }
            catch
            {
                return null;
            }
        }

        public static WaterTemperatureWidgetViewModel CreateFromSurfSpot(SurfSpot surfSpot)
        {
            WaterTemperatureWidgetViewModel viewModel;
            try
            {
                // The DAL is resolved from the container on each call.
                IWaterTemperatureDAL dal = MelnerioNinject.Get<IWaterTemperatureDAL>();




                viewModel = new WaterTemperatureWidgetViewModel();

                Temperature latestTemperature = dal.GetWaterTemperature(surfSpot.FID, DateTime.UtcNow);


                // Only values strictly between 0 and 50 °C fill the text and value. Otherwise
                // WaterTemperatureText stays null and the value stays 0, while the rest of the
                // model is still built.
                if (latestTemperature.IsEmpty==false)
                {
                    if (latestTemperature.Celcius > 0 && latestTemperature.Celcius < 50)
                    {
                        string text = string.Format("{0:0.0}°C", latestTemperature.Celcius);

                        viewModel.WaterTemperatureText = text;
                        viewModel.WaterTemperatureValue = latestTemperature.Celcius;
                    }
                }


                

                   

                // The reference time is today's midnight in Paris expressed in UTC, whatever the
                // spot's own time zone.
                SuperDate dateNowLocalMidnight = SuperDate.FromUtcDate(SuperTimeZone.Paris, DateTime.UtcNow).LocalMidnight;

                DateTime dateNow = dateNowLocalMidnight.UtcDate;
                DateTime date7JoursAvant = dateNow - new TimeSpan(7 * 24, 0, 0);
                DateTime date4JoursApres = dateNow + new TimeSpan(4 * 24, 0, 0);

                var temperatures = dal.GetWaterTemperatures(surfSpot.FID, new DateMinMax(date7JoursAvant, date4JoursApres));

                // No samples, or a last sample more than two days before now, throws. The catch
                // below turns this into a null model.
                if (temperatures == null || temperatures.Count == 0 || temperatures.Last().Item1 < DateTime.UtcNow - new TimeSpan(2, 0, 0, 0))
                {
                    throw new Exception("No data or too old");
                }

                int n = temperatures.Count;

                int index = -1;
                long minimalInterval = int.MaxValue;
                // Finds the sample closest in minutes to the reference midnight. A strict
                // comparison keeps the earliest sample on ties.
                for (int i = 0; i < n; i++)
                {
                    TimeSpan offset = temperatures[i].Item1 - dateNow;
                    int interval = Math.Abs((int)offset.TotalMinutes);
                    if (interval < minimalInterval)
                    {
                        minimalInterval = interval;
                        index = i;
                    }
                }

                if (index == -1)
                {
                    index = 0;
                }


                double temperatureSum = 0;
                int numberOfTemperatures = 0;
                // The current average covers the non-empty samples from the chosen index up to 24
                // hours later. Empty samples are neither summed nor counted.
                DateTime limitDate = temperatures[index].Item1 + new TimeSpan(24, 0, 0);
                for (int i = index; i < n && temperatures[i].Item1 < limitDate; i++)
                {
                    var item2 = temperatures[i].Item2;
                    if (item2.IsEmpty==false)
                    {
                        numberOfTemperatures++;
                        temperatureSum += (double)temperatures[i].Item2.Celcius;
                    }
                }

                Temperature TCurrent;
                if (numberOfTemperatures > 0)
                {
                    TCurrent = Temperature.FromCelcius((float)temperatureSum / (float)numberOfTemperatures);
                }
                else
                {
                    TCurrent = Temperature.Empty;
                }

                double temperatureSum2 = 0;
                int numberOfTemperatures2 = 0;
                // The past average covers the first 24 hours of the series, starting at its
                // earliest sample, which is about 7 days before the reference.
                DateTime limitDate2 = temperatures[0].Item1 + new TimeSpan(24, 0, 0);
                for (int i = 0; i < n && temperatures[i].Item1 < limitDate2; i++)
                {
                    var item2 = temperatures[i].Item2;
                    if (item2.IsEmpty == false)
                    {
                        numberOfTemperatures2++;
                        temperatureSum2 += (double)temperatures[i].Item2.Celcius;
                    }
                }

                Temperature TPast;
                if (numberOfTemperatures2 > 0)
                {
                    TPast = Temperature.FromCelcius((float)temperatureSum2 / (float)numberOfTemperatures2);
                }
                else
                {
                    TPast = Temperature.Empty;
                }

                double temperatureSum3 = 0;
                int numberOfTemperatures3 = 0;
                DateTime limitDate3 = temperatures.Last().Item1 - new TimeSpan(24, 0, 0);
                // The future average walks back from the last sample while samples lie within 24
                // hours of it. The loop condition i > 0 stops before index 0.
                for (int i = n - 1; i > 0 && temperatures[i].Item1 > limitDate3; i--)
                {
                    var item2 = temperatures[i].Item2;
                    if (item2.IsEmpty == false)
                    {
                        numberOfTemperatures3++;
                        temperatureSum3 += (double)temperatures[i].Item2.Celcius;
                    }
                }

                Temperature TFuture;
                if (numberOfTemperatures3 > 0)
                {
                    TFuture = Temperature.FromCelcius((float)temperatureSum3 / (float)numberOfTemperatures3);
                }
                else
                {
                    TFuture = Temperature.Empty;
                }


                

                // The deltas are set only when all three averages exist, and otherwise stay 0. For
                // example, past 13.0, current 14.1 and future 14.5 give +1.1 and +0.4.
                if (TFuture.IsEmpty==false && TPast.IsEmpty == false && TCurrent.IsEmpty==false)
                {
                    viewModel.WaterTemperatureDeltaSince7Days = TCurrent.Celcius - TPast.Celcius;
                    viewModel.WaterTemperatureDeltaWithin4days = TFuture.Celcius - TCurrent.Celcius;
                }

                
                List<DateAndTemperature> v = new List<DateAndTemperature>();


                if (temperatures != null)
                {
                    // Every sample is copied, including empty ones, with whatever Celcius value
                    // they carry.
                    foreach (Tuple<DateTime, Temperature> item in temperatures)
                    {
                        long epoch = SuperDate.ToEpoch(item.Item1);
                        float temperature = item.Item2.Celcius;
                        v.Add(new DateAndTemperature()
                        {
                            Epoch = epoch,
                            TemperatureCelcius = temperature
                        });

                    }
                }

                viewModel.Temperatures = v;
            }
            catch
            {
                viewModel = null;
            }
            return viewModel;
        }

        /// <summary>
        /// The debugger shows each point as a human-readable local date followed by its
        /// temperature.
        /// </summary>
        [DebuggerDisplay("{ToStringHuman()}")]
        public struct DateAndTemperature
        {
            public long Epoch;
            public float TemperatureCelcius;

            public string ToStringHuman()
            {
                string localDateString = DateTimeFormatter.FormatteForHuman(SuperDate.EpochToDateTime(this.Epoch),false,false);
                return string.Format("{0} : {1}°C", localDateString, this.TemperatureCelcius);
            }
        }
    }
}
