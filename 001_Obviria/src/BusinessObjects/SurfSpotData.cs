/*
 * Bundles one spot with its weather flows and swell series from several data models, and derives
 * combined series from them. MixedWeather chains the weather models so that earlier ones take
 * precedence and later ones only extend the timeline. GetMixedSwell merges swells of one type
 * unless the accumulated result is stale. Both combined results are tagged with DataModel.MIX.
 * Create7DummyDays builds a synthetic week of hourly weather and two swells. TakeOnlyGFS narrows
 * the weather to one model while keeping the same spot and swells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;
using ReefExplorer;

namespace Obviria.BusinessObjects
{

    public class SurfSpotData
    {
        public MiniSurfSpot SurfSpot { get; private set; }
        public MultiWeatherItemFlow MultiWeatherFlow { get; private set; }
        public SwellList Swells { get; private set; }

        /// <summary>
        /// Process-wide value shared by every instance, set to 4 by the static constructor.
        /// </summary>
        public static int SmoothOrder { get; set; }

        static SurfSpotData()
        {
            SmoothOrder = 4;
        }

        public SwellAndWind CreateSwellAndWind()
        {
            return SwellAndWind.FromSurfSpotData(this);
        }

        public Swell GetSwell(int dataModelFID, Swell.SwellType type)
        {
            // Returns the first swell matching both the model and the type, or null; throws if
            // Swells is null.
            return Swells.Where(swell => swell.DataModelFID == dataModelFID && type == swell.Type).FirstOrDefault();
        }

        public WeatherItemFlow GetWeather(int dataModelFID)
        {
            return MultiWeatherFlow.Get(dataModelFID);
        }

        /// <summary>
        /// Generates 168 hourly steps, seven days starting at midnight of startDate, for a fixed
        /// example spot.
        /// </summary>
        public static SurfSpotData Create7DummyDays(DateTime startDate)
        {
            startDate = startDate.Date;


            var spot = new MiniSurfSpot() { FID = 1, OffshoreWindHeading = Angle.FromDeg(45), TimeZoneIana = "Europe/Paris", Position = new LatLon(10, 10), TimeZoneWindows = "Romance Standard Time" };

            MultiWeatherItemFlow weatherFlows = new MultiWeatherItemFlow();
            WeatherItemFlow weatherFlow = new WeatherItemFlow(1);
            weatherFlows.Add(weatherFlow);

            DateTime date = startDate;
            for (int i = 0; i < 168; i++)
            {
                // Cosine with a period of about 36 steps, since 3.14 * i / 18 reaches 2π near i =
                // 36, clipped at zero. Cloud cover, temperatures and rain follow it, with rain set
                // to 10 whenever c exceeds 0.5. The wind components are large multiples of i taken
                // modulo 10, giving scattered values in [0, 10).
                double c = Math.Cos(2 + ((3.14f * i) / 18));
                if (c < 0) c = 0;
                WeatherItem w = new WeatherItem()
                {
                    CloudCover = (float)c * 100,
                    CloudLow = 30,
                    CloudMiddle = 30,
                    CloudHigh = 30,
                    CloudConvective = 30,
                    DataModelFID = weatherFlow.DataModelFID,
                    Date = date,
                    Precipitation = ((c > 0.5) ? 10 : 0),
                    Production = startDate,
                    SpotFID = spot.FID,
                    TemperatureMin = 20 - 10 * (float)c,
                    TemperatureMax = 30 - 15 * (float)c,
                    VentU = (i * 1.234234E+06f) % 10,
                    VentV = (i * 7.123423E+07f) % 10,
                    Temperature = 12,
                };
                weatherFlow.Add(w);
                date = date.AddHours(1);
            }

            SwellList swellLists = new SwellList();
            Swell swell1 = new Swell(3, Swell.SwellType.Filtered, 2);
            Swell swell2 = new Swell(3, Swell.SwellType.Filtered, 2);
            swellLists.Add(swell1);
            swellLists.Add(swell2);
            date = startDate;
            for (int i = 0; i < 168; i++)
            {
                // Integer division keeps the direction at 45 until i reaches 100 and at 46 after
                // that, and keeps the period at 10 for all 168 steps. The first series' height, 1
                // + cos(i/10), swings between 0 and 2.
                SwellItem item =
                    new SwellItem((float)((1 + Math.Cos((i / 10.0f))) * 1), //hs
                    45 + (i / 100),   //dir
                    10 + (i / 200),    //period
                    0.95f,                     //directional dispersion
                    (float)((1 + Math.Cos(1 + (i / 10.0f))) * 0.9f),     //sea hs,
                    45,               //sea dir
                    10,               //sea period
                    0.5f,               //sea dd,
                    startDate,
                    date,
                    swell1.DataModelFID
                    );
                swell1.Add(item);
                // The second series oscillates twice as fast, with height 0.3 + 4 * (1 + cos(i/5))
                // ranging from 0.3 to 8.3, and slightly lower dispersion values.
                item = new SwellItem(
                    0.3f + (float)((1 + Math.Cos((i / 5.0f))) * 4), //hs
                    45 + (i / 100),   //dir
                    10 + (i / 200),    //period
                    0.9f,                     //directional dispersion
                    0.3f + (float)((1 + Math.Cos(1 + (i / 5.0f))) * 4),     //sea hs,
                    45,               //sea dir
                    10,               //sea period
                    0.4f,               //sea dd,
                    startDate,
                    date,
                    swell2.DataModelFID);
                swell2.Add(item);
                date = date.AddHours(1);
            }

            return new SurfSpotData(spot, weatherFlows, swellLists);
        }

        /// <summary>
        /// Builds a new instance holding only the GFS weather flow, or no flow at all if GFS is
        /// absent. The spot and the same Swells list are passed along, and MakeOnly3Hours is called
        /// on the flow taken from this instance.
        /// </summary>
        public SurfSpotData TakeOnlyGFS(bool takeOnly3H)
        {
            MultiWeatherItemFlow multiWeather = new MultiWeatherItemFlow();
            var wi = MultiWeatherFlow.Get(DataModel.GFS);
            if (wi != null)
            {
                if (takeOnly3H) wi.MakeOnly3Hours();
                multiWeather.Add(wi);
            }
            return new SurfSpotData(this.SurfSpot, multiWeather, this.Swells);
        }

        /// <summary>
        /// Returns the FID of the first swell, or -1 when Swells is empty or null, because the
        /// resulting exception is caught.
        /// </summary>
        public int MainSwellModelFID
        {
            get
            {
                try
                {
                    return Swells.FirstOrDefault().DataModelFID;
                }
                catch
                {
                    return -1;
                }
            }
        }

        public SurfSpotData(MiniSurfSpot surfSpot, MultiWeatherItemFlow multiWeatherFlow, SwellList swells)
        {
            SurfSpot = surfSpot;
            MultiWeatherFlow = multiWeatherFlow;
            Swells = swells;
        }

        /// <summary>
        /// false lorsque swell.Last - DateTime.Now) &lt; 3;
        /// </summary>
        public bool IsValidSwell
        {
            get
            {
                // Uses UTC, so a mixed filtered swell whose last date is 60 hours ahead is invalid
                // and one ending 80 hours ahead is valid.
                Swell s = MixedSwellFiltered;
                if (s == null) return false;
                if (s.Count == 0) return false;
                if ((s.LastDate - DateTime.UtcNow).TotalDays < 3) return false;
                return true;
            }
        }

        public WeatherItemFlow MixedWeather
        {
            get
            {
                // A single flow already tagged MIX is returned as is, with no recomputation.
                if (MultiWeatherFlow?.Items.Count == 1)
                {
                    if (MultiWeatherFlow?.Items[0]?.DataModelFID == DataModel.MIX)
                    {
                        return MultiWeatherFlow?.Items[0];
                    }
                }

                // Falls back to the first flow when no model yields a mix, and to null when there
                // are no flows.
                WeatherItemFlow result = ComputeMixedWeather(DataModel.WEATHER_MODELS);

                if (result == null)
                    result = MultiWeatherFlow.Items.FirstOrDefault();

                return result;
            }
        }

        /// <summary>
        /// Walks modelFIDs in order and keeps, from each flow, only items dated after the latest
        /// end date of the earlier valid flows, so the first model wins wherever models overlap.
        /// For example, hourly model A covering hours 0 to 72 and model B covering 0 to 120 give
        /// A's hours 0 to 72 followed by B's 73 to 120. Returns null when no item was collected.
        /// </summary>
        public WeatherItemFlow ComputeMixedWeather(int[] modelFIDs)
        {
            WeatherItemFlow result;
            DateTime dateMinimumFromWhichAtLeastOneWeatherItemExist = DateTime.MinValue;

            int numberOfWeatherExisting = 0;
            var weatherItems = new List<WeatherItem>();
            foreach (int modelFID in modelFIDs)
            {
                WeatherItemFlow weatherFlow = GetWeather(modelFID);
                bool foundInvalidItem = false;
                if (weatherFlow != null && weatherFlow.Items != null && weatherFlow.Items.Count > 0)
                {
                    numberOfWeatherExisting++;

                    foreach (WeatherItem item in weatherFlow.Items)
                    {
                        // A missing wind component stops this flow. Items already added stay, but
                        // the flow does not move the cutoff date, which remains where the earlier
                        // flows left it.
                        if (item.VentU == DataMatrix.NoData || item.VentV == DataMatrix.NoData)
                        {
                            foundInvalidItem = true;
                            break;
                        }

                        if (item.Date > dateMinimumFromWhichAtLeastOneWeatherItemExist)
                        {
                            weatherItems.Add(item);
                        }
                    }

                    if (!foundInvalidItem)
                    {
                        DateTime tempDate = weatherFlow.Items.OrderBy(item => item.Date).Last().Date;
                        if (tempDate > dateMinimumFromWhichAtLeastOneWeatherItemExist)
                        {
                            dateMinimumFromWhichAtLeastOneWeatherItemExist = tempDate;
                        }
                    }
                }
            }

            if (weatherItems.Count == 0)
            {
                result = null;
            }
            else
            {
                // Items are appended flow by flow, so sorting by date is needed only when more
                // than one model had items; a single flow keeps its own order.
                if (numberOfWeatherExisting > 1)
                    weatherItems = weatherItems.OrderBy(x => x.Date).ToList();
                result = new WeatherItemFlow(DataModel.MIX, weatherItems);
            }

            return result;
        }

        public Swell MixedSwellFiltered
        {
            get
            {
                return GetMixedSwell(Swell.SwellType.Filtered);
            }
        }

        /// <summary>
        /// Combines every swell of the given type in list order and tags the result with
        /// DataModel.MIX. Returns null when Swells is null or holds no swell of that type.
        /// </summary>
        private Swell GetMixedSwell(Swell.SwellType swellType)
        {
            Swell result = null;

            if (Swells != null)
            {
                foreach (Swell swell in Swells)
                {
                    if (swell.Type == swellType)
                    {
                        if (result == null)
                        {
                            if (swell != null)
                                result = new Swell(swell);
                        }
                        else
                        {
                            // If the accumulated swell's last item was produced more than 72 hours
                            // before now (UTC), it is discarded and the current swell starts a new
                            // result. Otherwise the current swell is merged into it.
                            if ((DateTime.UtcNow - result.Last().ProductionDate).TotalHours > 72)
                            {
                                result = new Swell(swell);
                            }
                            else
                            {
                                result = Swell.Merge(result, swell);
                            }
                        }
                    }
                }

                if (result != null)
                {
                    result.SetDataModelFID(DataModel.MIX);
                }
            }

            return result;
        }

        public Swell MixedSwellRaw
        {
            get
            {
                return GetMixedSwell(Swell.SwellType.Raw);
            }
        }
    }
}
