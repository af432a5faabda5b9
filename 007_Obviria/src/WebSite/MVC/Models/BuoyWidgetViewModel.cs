/*
 * Builds what the buoy widget shows. This covers the latest wave height split into whole and tenth
 * parts, the period, the direction, the buoy name, how old the data is and a status, plus a
 * smoothed wave-height series written out as JavaScript arrays for a chart. CreateFromSurfSpot
 * asks the buoy manager for stations near the spot and keeps the first one for which
 * CreateFromBuoy yields a model. When that is not the first station, it records the first
 * station's name so a replacement warning can be shown. CreateFromBuoy fills RawWaveHeights and
 * the display texts from the station data. WaveHeights smooths RawWaveHeights on every read, and
 * GraphValuesForJavaScript turns that result into script text. FromFake, FromJSon and CreateEmpty
 * supply sample, deserialized and placeholder models.
 */
using Newtonsoft.Json;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using ReefExplorer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using Obviria.Core.Data;

namespace Obviria.WebSite.MVC.Models
{
    [Preserve(AllMembers = true)]
    public class BuoyWidgetViewModel
    {
        public string WaveHeightTextDecimal { get; set; }
        public string WaveHeightTextInteger { get; set; }
        public string BuoyName { get; set; }
        public string BuoyNumber { get; set; }
        public float WaveDirectionDegree { get; set; }
        public string WavePeriodText { get; set; }
        public string OriginalBuoyName { get; set; }

        /// <summary>
        /// Removes every "s" character and trims, so "12s" becomes "12". A null period shows "-".
        /// </summary>
        public string WavePeriodTextNoUnit
        {
            get
            {
                if (WavePeriodText == null)
                {
                    return "-";
                }

                return WavePeriodText.Replace("s", "").Trim();
            }
        }

        public DateTime UpdateDate { get; set; }

        public string WidgetTitle
        {
            get
            {
                return "Bouée de " + this.BuoyName;
            }
        }

        public string BuoyReplacementWarningText
        {
            get
            {
                // OriginalBuoyName is set only by CreateFromSurfSpot when a station other than the
                // nearest one supplied the data. Without it there is no warning and the result is
                // null.
                if (string.IsNullOrEmpty(this.OriginalBuoyName) == false)
                {
                    return string.Format("La bouée {0} remplace temporairement la bouée {1} qui est en panne.",
                        this.BuoyName,
                        this.OriginalBuoyName);
                }
                else
                {
                    return null;
                }
            }
        }

        public TimeSpan UpdateAge
        {
            get
            {
                // Recomputed from the current UTC clock on every read. StatusInformation and
                // UpdateAgeText therefore change over time for the same model.
                return DateTime.UtcNow - this.UpdateDate;
            }
        }

        /// <summary>
        /// Il y a 3 heures / Il y a 10 minutes etc...
        /// </summary>
        public string UpdateAgeText
        {
            get
            {
                return Formatter.IlyaFrench(this.UpdateAge);
            }
        }

        public List<DateAndWaveHeight> RawWaveHeights { get; set; }

        /// <summary>
        /// Sample model with a fixed random seed, so the series is the same on every call. It holds
        /// 48 hourly points from now going back, each height between 1.0 and 2.0. The list is in
        /// descending date order, and UpdateDate is left at its default.
        /// </summary>
        public static BuoyWidgetViewModel FromFake()
        {
            List<DateAndWaveHeight> v = new List<DateAndWaveHeight>();
            Random r = new Random(10);
            for (int i = 0; i < 48; i++)
            {
                DateTime d = DateTime.UtcNow - new TimeSpan(i, 0, 0);
                float wh = (float)(r.NextDouble() + 1.0);
                v.Add(new DateAndWaveHeight()
                {
                    Epoch = SuperDate.ToEpoch(d),
                    WaveHeightMeter = wh
                });
            }

            return new BuoyWidgetViewModel()
            {
                WaveHeightTextDecimal = "2",
                BuoyName = "Bouée d'Anglet",
                BuoyNumber = "12542",
                WavePeriodText = "12s",
                WaveHeightTextInteger = "3",
                WaveDirectionDegree = 93,
                RawWaveHeights = v
            };
        }


        /// <summary>
        /// Any deserialization failure, including malformed JSON, returns null instead of throwing.
        /// Read-only properties are computed afterwards from the deserialized fields.
        /// </summary>
        public static BuoyWidgetViewModel FromJSon(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<BuoyWidgetViewModel>(json);
            }
            catch
            {
                return null;
            }
        }



        public BuoyWidgetViewModel()
        {

        }

        /// <summary>
        /// One reading of the series: an epoch value produced by SuperDate.ToEpoch and the wave
        /// height for that time.
        /// </summary>
        [DebuggerDisplay("{Epoch} {WaveHeightMeter}")]
        public struct DateAndWaveHeight
        {
            public long Epoch;
            public float WaveHeightMeter;
        }

        public static BuoyWidgetViewModel CreateFromSurfSpot(SurfSpot surfSpot, IBuoyManager buoyManager)
        {
            BuoyWidgetViewModel viewModel = null;

            // Stations are requested within 300 km of the spot, and the first one returned is
            // treated as the nearest.
            List<BuoyStation> nearestBuoys = buoyManager.GetNearestCetmefStations(surfSpot.Position, Distance.FromKilometer(300)).ToList();

            if (nearestBuoys != null)
            {
                // Remembered so that, if it yields no data and a later station is used, its name
                // can go into OriginalBuoyName.
                var originaleBuoy = nearestBuoys.FirstOrDefault();
                foreach (var buoy in nearestBuoys)
                {
                    // Each station is checked again against the same 300 km limit before its data
                    // is read.
                    if (surfSpot.Position.GetDistanceKmMinable(buoy.Position) < 300)
                    {
                        // Only cached data is read here. A station without cached data makes
                        // CreateFromBuoy return null, and the loop moves on to the next station.
                        viewModel = CreateFromBuoy(buoy,buoyManager,cacheOnly:true);
                        if (viewModel != null)
                        {
                            // Reference comparison: the warning name is set only when the station
                            // used is not the first element of the list.
                            if (buoy != originaleBuoy)
                            {
                                viewModel.OriginalBuoyName = originaleBuoy.Name;
                            }
                            break;
                        }
                    }
                }
            }

            return viewModel;
        }

        public static BuoyWidgetViewModel CreateFromBuoy(BuoyStation station,IBuoyManager buoyManager,bool cacheOnly=true)
        {
            BuoyWidgetViewModel viewModel = null;
            try
            {
                if (station != null)
                {
                    // A null result from the manager leaves the model null. An exception anywhere
                    // below is caught and also yields null.
                    var buoyData = buoyManager.GetStationData(station.Number,cacheOnly);
                    if (buoyData != null)
                    {
                        viewModel = new BuoyWidgetViewModel();
                        viewModel.RawWaveHeights = new List<DateAndWaveHeight>();
                        // UpdateDate is taken as the greatest date across all items, whatever
                        // their order in the list.
                        DateTime lastDate = DateTime.MinValue;
                        foreach (var item in buoyData.Items)
                        {
                            if (item.Date > lastDate)
                            {
                                lastDate = item.Date;
                            }

                            
                        }

                        // RawWaveHeights keeps the items in their original order and uses the H3
                        // value of each one as its height.
                        foreach (var item in buoyData.Items)
                        {
                            long epoch = SuperDate.ToEpoch(item.Date);

                            viewModel.RawWaveHeights.Add(new DateAndWaveHeight()
                            {
                                Epoch = epoch,
                                WaveHeightMeter = item.H3
                            });

                        }

                        int waveHeightIntegerPart = 0;
                        int waveHeightDecimalPart = 0;
                        float direction = 0;
                        float periode = 0;

                        if (buoyData.Items != null && buoyData.Items.Count > 0)
                        {
                            // The displayed height, direction and period all come from the last
                            // item in list order. For example, 2.34 gives an integer part of 2 and
                            // a tenth of round(3.4) = 3, so the texts are "2" and ".3".
                            float lastWaveHeight = buoyData.Items.LastOrDefault().H3;
                            waveHeightIntegerPart = (int)Math.Floor(lastWaveHeight);
                            waveHeightDecimalPart = (int)Math.Round((lastWaveHeight * 10) % 10);
                            // Rounding the tenth can reach 10, as with 2.96, where 29.6 % 10 = 9.6
                            // rounds to 10. It is clamped to 9, so the texts become "2" and ".9"
                            // and a carry into the integer part is avoided.
                            if (waveHeightDecimalPart == 10)
                            {
                                waveHeightDecimalPart = 9;
                            }
                            direction = buoyData.Items.LastOrDefault().DirPeak;
                            periode = buoyData.Items.LastOrDefault().Th3;
                        }

                        viewModel.UpdateDate = lastDate;
                        viewModel.WaveHeightTextDecimal = "." + waveHeightDecimalPart.ToString(); // .2 or .6
                        viewModel.WaveHeightTextInteger = waveHeightIntegerPart.ToString(); // 2
                        viewModel.BuoyName = station.Name;
                        viewModel.BuoyNumber = station.Number;
                        viewModel.WaveDirectionDegree = direction;
                        // A whole-number period prints without decimals, as in "12s". Otherwise it
                        // prints one decimal, as in "12.5s", with the decimal separator of the
                        // current culture.
                        if ((int)periode == periode)
                        {
                            viewModel.WavePeriodText = string.Format("{0}s", periode);
                        }
                        else
                        {
                            viewModel.WavePeriodText = string.Format("{0:0.0}s", periode);
                        }
                       
                    }
                }
            }
            catch
            {
                viewModel = null;
            }
            return viewModel;

        }

        /// <summary>
        /// Placeholder model showing "-" in every text field. RawWaveHeights is null and UpdateDate
        /// is the current time, so the status reads as live.
        /// </summary>
        public static BuoyWidgetViewModel CreateEmpty()
        {
            return new BuoyWidgetViewModel()
            {
              BuoyName="-",
              BuoyNumber="-",
              RawWaveHeights=null,
              WaveDirectionDegree=0,
              WaveHeightTextDecimal="-",
              WaveHeightTextInteger="-",
              WavePeriodText="-",
              UpdateDate=DateTime.UtcNow
            };
        }

        /// <summary>
        /// Weighted moving average over RawWaveHeights, recomputed on each read. The output has the
        /// same length and epochs as the input.
        /// </summary>
        public List<DateAndWaveHeight> WaveHeights
        {
            get
            {
                // With a half-width of 0 the result is a plain copy of the raw list. With 1, each
                // point is blended with its immediate neighbours.
                int meanRelativeWindowHalf = 1;
                List<DateAndWaveHeight> v = new List<DateAndWaveHeight>();
                if (meanRelativeWindowHalf == 0)
                {
                    v.AddRange(this.RawWaveHeights);
                    return v;
                }

                // Les valeurs une demi heures apres ou avant l'heure
                // souhaitée ont un poids plus fort mais la moyenne est pondérée.

                // pas optimisé mais je m'en fous, le tableau n'est pas bien long.

                List<DateAndWaveHeight> source = this.RawWaveHeights;

                int n = source.Count;
                for (int i = 0; i < n; i++)
                {
                    // Neighbours that fall outside the list are skipped, so the first and last
                    // points are averaged over two readings instead of three.
                    List<DateAndWaveHeight> ssSource = new List<DateAndWaveHeight>();
                    List<float> poids = new List<float>();
                    float poidsTotal = 0;
                    for (int j = i - meanRelativeWindowHalf; j <= i + meanRelativeWindowHalf; j++)
                    {
                        if (j >= 0 && j < n)
                        {
                            // The test is on the centre reading. When it is 0, no neighbour is
                            // collected, the total weight stays 0 and the output point is 0.
                            if (source[i].WaveHeightMeter != 0)
                            {
                                ssSource.Add(source[j]);
                                // The weight is (half + 1 - distance) squared: 4 for the centre
                                // and 1 for each neighbour. For heights 1, 2, 3 the middle point
                                // is (1 + 8 + 3) / 6 = 2, and the first point is (4·1 + 2) / 5 =
                                // 1.2.
                                float poidsItem = (meanRelativeWindowHalf + 1) - (float)Math.Abs((j - i));
                                poidsItem = (float)Math.Pow(poidsItem, 2);
                                poids.Add(poidsItem);
                                poidsTotal += poidsItem;
                            }
                        }
                    }

                    DateAndWaveHeight vItem = new DateAndWaveHeight() { Epoch = source[i].Epoch, WaveHeightMeter = 0 };
                    
                    for (int j = 0; j < ssSource.Count; j++)
                    {
                        DateAndWaveHeight item = ssSource[j];
                        float poidsItem = poids[j];
                        vItem.WaveHeightMeter += item.WaveHeightMeter * poidsItem;
                    }

                    // Dividing only when the total weight is non-zero avoids 0/0 for points that
                    // contributed nothing.
                    if (poidsTotal != 0)
                    {
                        vItem.WaveHeightMeter /= poidsTotal;
                    }

                    // note:si ça merde avec NaN je suis con.
                    v.Add(vItem);
                }

                return v;
            }
        }

        /// <summary>
        /// Produces "var tepochsBuoy=[...]; var valuesBuoy=[...]; " with the two arrays in the same
        /// order. Any exception is logged and null is returned.
        /// </summary>
        public string GraphValuesForJavaScript
        {
            get
            {
                try
                {
                    if (WaveHeights == null)
                    {
                        return null;
                    }

                    StringBuilder sb = new StringBuilder();
                    List<long> epochs = new List<long>();
                    List<float> values = new List<float>();

                    foreach (DateAndWaveHeight reading in WaveHeights)
                    {
                        epochs.Add(reading.Epoch);
                        values.Add(reading.WaveHeightMeter);
                    }

                    sb.Append("var tepochsBuoy=[");
                    bool first = true;
                    // Each enumeration of WaveHeights runs the smoothing again, and the two loops
                    // rely on getting identical lists.
                    foreach (DateAndWaveHeight reading in WaveHeights)
                    {
                        if (!first)
                            sb.Append(",");

                        sb.Append(reading.Epoch);
                        first = false;
                    }
                    sb.Append("]; ");

                    sb.Append("var valuesBuoy=[");
                    first = true;
                    foreach (DateAndWaveHeight reading in WaveHeights)
                    {
                        if (!first)
                            sb.Append(",");

                        // Invariant culture keeps "." as the decimal separator, so the numbers
                        // stay valid JavaScript whatever the server culture.
                        string txt = reading.WaveHeightMeter.ToString(CultureInfo.InvariantCulture);
                        sb.Append(txt);
                        first = false;
                    }
                    sb.Append("]; ");



                    return sb.ToString();
                }
                catch(Exception ex)
                {
                    Logger.Error(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// On peut afficher différent texte en fonction de ces trois valeurs.
        /// Si la bouée a répondu il y a moins d'une heure et demie alors elle est en direct.
        /// Au delà de 3 heures elle est en panne.
        /// </summary>
        public (string StatusDescription,string ColorCssString,string Details,string Visibility) StatusInformation
        {
            get
            {
                string details;
                string statusDescription;
                string color;
                // en direct si moins d'une heure et demie depuis l'actualisation
                if (this.UpdateAge.TotalHours < 1.5)
                {
                    // Under 1.5 hours since the last update the buoy is shown as live, with no
                    // details.
                    statusDescription = "En Direct";
                    color = "limegreen";
                    details = null;
                }
                // retard de moins de 3 heures.
                else if (this.UpdateAge.TotalHours < 3)
                {
                    // Between 1.5 and 3 hours the delay is shown as total minutes minus 30. For
                    // example, an age of 100 minutes displays "En Retard (70 mn)".
                    statusDescription = string.Format("En Retard ({0} mn)",(int)(UpdateAge.TotalMinutes - 30));
                    color = "orange";
                    details = null;
                }
                else
                {
                    statusDescription = "En Panne";
                    color = "red";
                    // From 3 hours on the buoy is shown as down. Beyond 30 days only a generic
                    // sentence is shown; otherwise the formatted duration since the update is
                    // given.
                    if (UpdateAge.TotalDays > 30)
                    {
                        details = "Cette bouée est en panne";
                    }
                    else
                    {
                        details = "Cette bouée n'a pas été mise à jour depuis " + Formatteur.FormatteDuration(this.UpdateAge) + ".";
                    }



                }

                // The details text is visible only when it exists, which happens only in the down
                // state.
                string visibility = string.IsNullOrEmpty(details) ? "hidden" : "visible";

                return (statusDescription, color, details,visibility);

            }
        }
    }
}
