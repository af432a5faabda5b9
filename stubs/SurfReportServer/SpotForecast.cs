// Stand-in for the forecast web server, which is not served: a spot's forecast for the 7 days from
// today, made with the project's own code (001 SurfSpotData.Create7DummyDays and Evaluateur's stars
// and text, 006 SurfSpotDataSerializer2000 and SurfometerFactory, 007 WAWTableViewModel), and the
// spot's day XML with its tides.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using GenDrawing;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreUnits;
using Obviria.WidgetImageFactory;
using Obviria.WidgetModels;

namespace SurfReport
{
    public class SpotForecast
    {
        #region Fields
        static readonly CultureInfo French = new CultureInfo("fr-FR");
        // Tides: a plain semi-diurnal (M2) model from a reference high water on the Basque coast,
        // with a spring-neap coefficient that peaks 1.5 days after new and full moon.
        static readonly TimeSpan M2 = TimeSpan.FromHours(12.4206012);
        static readonly DateTime ReferenceHighWater = new DateTime(2000, 1, 6, 15, 40, 0, DateTimeKind.Utc);
        static readonly DateTime ReferenceNewMoon = new DateTime(2000, 1, 6, 18, 14, 0, DateTimeKind.Utc);
        const double HalfSynodicMonthDays = 29.530589 / 2;

        private SuperTimeZone _TimeZone;
        private DateTime _Today;
        private SurfSpotData _Data;
        #endregion

        /// <summary>
        /// Today is the spot's local date; each day runs from its midnight UTC, as SurfDay and the
        /// hour table match them.
        /// </summary>
        public SpotForecast(SurfSpot spot)
        {
            _TimeZone = spot.TimeZoneInfo;
            _Today = DateTime.SpecifyKind(SuperDate.FromNow(_TimeZone).LocalDate.Date, DateTimeKind.Utc);
            var dummy = SurfSpotData.Create7DummyDays(_Today);
            _Data = new SurfSpotData(spot.GetMiniSurfSpot(), dummy.MultiWeatherFlow, dummy.Swells);
        }

        public string SurfSpotDataText()
        {
            var stream = new MemoryStream();
            using (var writer = new StreamWriter(stream, new UTF8Encoding(false)))
                SurfSpotDataSerializer2000.WriteSurfSpotData(_Data, writer);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public string WAWTableJSon()
        {
            var weathers = new Dictionary<DateTime, WeatherItem>();
            foreach (var item in _Data.MixedWeather.Items)
                weathers[item.Date] = item;
            Swell swell = _Data.MixedSwellFiltered;

            var days = new List<WAWDay>();
            for (int d = 0; d < 7; d++)
            {
                var (stars, comment) = Evaluate(d);
                var day = new WAWDay() { DayDate = SuperDate.FromUtcDate(_TimeZone, _Today.AddDays(d)), Comment = comment, NbStars = stars, Items = new List<WAWItem>() };
                for (int h = 0; h < 24; h++)
                {
                    DateTime date = _Today.AddDays(d).AddHours(h);
                    weathers.TryGetValue(date, out WeatherItem weather);
                    day.Items.Add(new WAWItem()
                    {
                        Date = date,
                        Weather = weather,
                        Swell = swell.FindSwellItem(date),
                        WeatherDataModelFID = weather?.DataModelFID ?? -1,
                        WindBeaufort = weather == null ? 0 : WindSpeed.FromSpeed(weather.WindSpeed).Beaufort,
                    });
                }
                days.Add(day);
            }
            var table = new WAWTableViewModel(days) { Spot = _Data.SurfSpot, TimeZoneShift = _TimeZone.GetUtcOffset(DateTime.UtcNow) };
            return table.ToJSon();
        }

        public byte[] SurfometerTilePng(int width, int height, int numberOfDays)
        {
            var stream = new MemoryStream();
            using (GenBitmap bitmap = new SurfometerFactory().CreateSuperImage(_Data, numberOfDays, new Size2D(width, height), SurfometerLegendType.NoLegend, false, SurfometerOptions.Default()))
                bitmap.Save(stream, GenImageFormat.Png);
            return stream.ToArray();
        }

        /// <summary>
        /// The XML that 016's MELNERIOXmlParser.ParseMELNERIOSpotXml reads: one Day per day, tide
        /// times in the spot's local time.
        /// </summary>
        public string SpotDaysXml(string shortName, string imageUrl)
        {
            var spot = new XElement("Spot", new XElement("SpotShortName", shortName));
            for (int d = 0; d < 7; d++)
            {
                DateTime day = _Today.AddDays(d);
                var (stars, comment) = Evaluate(d);
                var (highs, lows) = Tides(day);
                spot.Add(new XElement("Day",
                    new XElement("DayNumber", d),
                    new XElement("DayName", day.ToString("dddd", French)),
                    new XElement("DayDateUTC", day.ToFileTimeUtc()),
                    new XElement("ImageUrl", imageUrl),
                    new XElement("LowTide1", lows.Count > 0 ? lows[0] : ""),
                    new XElement("LowTide2", lows.Count > 1 ? lows[1] : ""),
                    new XElement("HighTide1", highs.Count > 0 ? highs[0] : ""),
                    new XElement("HighTide2", highs.Count > 1 ? highs[1] : ""),
                    new XElement("Coefficient", Coefficient(day.AddHours(12))),
                    new XElement("Stars", stars),
                    new XElement("Comment", comment)));
            }
            return new XDeclaration("1.0", "utf-8", null) + Environment.NewLine + spot;
        }

        #region Day contents
        /// <summary>
        /// The day's stars and comment by the project's Evaluateur.
        /// </summary>
        (int, string) Evaluate(int dayNumber)
        {
            SuperDate day = SuperDate.FromUtcDate(_TimeZone, _Today.AddDays(dayNumber));
            var evaluateur = new Evaluateur(_Data.SurfSpot.OffshoreWindHeading, Evaluateur.EvaluateurStyle.Normal);
            SwellAndWind swellAndWind = _Data.CreateSwellAndWind();
            return (Math.Max(0, evaluateur.EvalueJourEtoiles(day, swellAndWind)), evaluateur.Text(day, swellAndWind));
        }

        /// <summary>
        /// High and low waters of the spot's local date, as "HH:mm" local times.
        /// </summary>
        (List<string>, List<string>) Tides(DateTime day)
        {
            DateTime local = DateTime.SpecifyKind(day, DateTimeKind.Unspecified);
            DateTime start = _TimeZone.ConvertToUtc(local);
            DateTime end = _TimeZone.ConvertToUtc(local.AddDays(1));
            var highs = new List<string>();
            var lows = new List<string>();
            long k = (long)Math.Floor((start - ReferenceHighWater).Ticks / (double)M2.Ticks) - 1;
            for (DateTime high = ReferenceHighWater.AddTicks(k * M2.Ticks); high < end; high += M2)
            {
                DateTime low = high.AddTicks(M2.Ticks / 2);
                if (high >= start && high < end)
                    highs.Add(_TimeZone.ConvertFromUtc(high).ToString("HH:mm"));
                if (low >= start && low < end)
                    lows.Add(_TimeZone.ConvertFromUtc(low).ToString("HH:mm"));
            }
            return (highs, lows);
        }

        static int Coefficient(DateTime utc)
        {
            double days = (utc - ReferenceNewMoon).TotalDays - 1.5;
            return (int)Math.Round(70 + 25 * Math.Cos(2 * Math.PI * days / HalfSynodicMonthDays));
        }
        #endregion
    }
}
