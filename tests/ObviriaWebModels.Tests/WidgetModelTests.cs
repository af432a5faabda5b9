/*
 * Tests the web and widget view models on hand-built data. A two-day week table goes through JSON
 * and back, turns into spot data and is scored with Evaluateur. A wind station's JSON is read, a
 * buoy widget picks a station from FakeBuoyManager, and a water temperature widget gets its series
 * through the Ninject binding in TestModule. Sunrise and sunset are checked for the spot, and two
 * RSS post lists are merged. FakeWaterTemperatureDAL.Stale is static, so the test that uses it
 * sets it back to false when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreUnits;
using Obviria.DAL;
using Obviria.WebSite.Business.Rss;
using Obviria.WebSite.MVC.Models;
using Obviria.WidgetModels;
using ReefExplorer;
using Xunit;

namespace ObviriaWebModels.Tests
{
    // B7: the web and widget view models of 007.
    public class WidgetModelTests
    {
        /// <summary>
        /// Each call builds a new spot, FID 12 in the Europe/Paris zone, so no widget test changes
        /// another's spot.
        /// </summary>
        static SurfSpot Spot() => new SurfSpot { FID = 12, SpotName = "Labenne", Position = LatLon.LabenneOcean, TimeZoneIana = "Europe/Paris" };

        [Fact]
        public void B7_WeekTableFromJsonGivesAScorableBundle()
        {
            var tz = new SuperTimeZone("Europe/Paris");
            // Days start at Paris local midnight. Each hour's date is that midnight's UTC date
            // plus the hour.
            SuperDate today = SuperDate.FromNow(tz).LocalMidnight;
            var days = new List<WAWDay>();
            for (int d = 0; d < 2; d++)
            {
                // Day 0 has one star and day 1 none. The comment holds a title line, a blank line
                // and two lines of text.
                var day = new WAWDay { DayDate = today.AddDays(d), Comment = "Titre\n\nLigne 1\nLigne 2", NbStars = 1 - d, Items = new List<WAWItem>() };
                for (int h = 0; h < 24; h++)
                {
                    DateTime date = today.UtcDate.AddHours(24 * d + h);
                    // Every hour gets the same swell except hour 23, so 2 of the 48 items have no
                    // swell.
                    var swell = new SwellItem(1.5f, 280, 12, 0, 0.4f, 200, 6, 0, DateTime.UtcNow, date, 3);
                    var weather = new WeatherItem { Date = date, DataModelFID = 1, VentU = 3, VentV = 0, Temperature = 18 };
                    day.Items.Add(new WAWItem { Date = date, Swell = h == 23 ? null : swell, Weather = weather, WindBeaufort = 2 });
                }
                days.Add(day);
            }
            var table = new WAWTableViewModel(days)
            {
                Spot = new MiniSurfSpot { FID = 12, Position = LatLon.LabenneOcean, OffshoreWindHeading = Angle.FromDeg(90), TimeZoneIana = "Europe/Paris" },
                TimeZoneShift = TimeSpan.FromHours(2),
            };
            // Only one day comes back in alert, and it is today.
            Assert.StartsWith("Alerte Rouge pour Aujourd'hui ", table.GetDaysInAlert().Single().Item1);
            // TitleAndDescription splits at the blank line and joins the lines after it with
            // Environment.NewLine.
            Assert.Equal(("Titre", "Ligne 1" + Environment.NewLine + "Ligne 2"), days[0].TitleAndDescription);

            // The round trip through ToJSon and FromJSon must keep the days, the spot and the
            // items.
            WAWTableViewModel back = WAWTableViewModel.FromJSon(table.ToJSon());
            Assert.Equal(2, back.WAWDays.Count);
            Assert.Equal(90, back.Spot.OffshoreWindHeading.Degree360, 6);
            Assert.Equal(LatLon.LabenneOcean.Latitude, back.Spot.Position.Latitude, 6);
            // Hour 5 of day 1 still has a swell, so its secondary height of 0.4 must survive the
            // JSON.
            Assert.Equal(0.4f, back.WAWDays[1].Items[5].Swell.Hs1);
            Assert.Equal(100f, back.WAWDays[0].WawItemViewModels[0].HsDir);    // 280 + 180, wrapped

            SurfSpotData data = back.ToSurfSpotData();
            // 2 days × 24 hours gives 48 weather items.
            Assert.Equal(48, data.MixedWeather.Items.Count);
            Assert.Equal(46, data.MixedSwellFiltered.Count);        // the two items without swell are skipped
            // Today is scored with the 90° offshore heading that came back from the JSON.
            int stars = new Evaluateur(data.SurfSpot.OffshoreWindHeading, Evaluateur.EvaluateurStyle.Normal).EvalueJourEtoiles(today, data.CreateSwellAndWind());
            Assert.Equal(3, stars);

            // Malformed JSON makes FromJSon return null instead of throwing.
            Assert.Null(WAWTableViewModel.FromJSon("{ not json"));
        }

        [Fact]
        public void B7_HolfuyStationJsonIsRead()
        {
            // The "updated" field carries the age in seconds inside HTML bold tags.
            var root = JsonConvert.DeserializeObject<HolfuyViewModel.Root>("{\"speed\": 10, \"dir\": 270, \"updated\": \"il y a <b>120</b> s\"}");
            var vm = new HolfuyViewModel(root);
            // A speed of 10 in knots is 10 × 1.852 = 18.52 km/h, shown to one decimal as "18.5".
            Assert.Equal(18.52, vm.WindSpeed.SpeedKmH, 2);          // knots
            Assert.Equal("18.5", vm.WindSpeedText);
            Assert.Equal(270, vm.WindDirection.Degree360, 6);
            Assert.Equal(TimeSpan.FromSeconds(120), vm.UpdatedAgo);
            // Date is now less 120 s. The upper bound of 130 allows for a slow run.
            Assert.InRange((DateTime.UtcNow - vm.Date).TotalSeconds, 119, 130);

            // Fields the station did not send keep the 6666 marker and read as empty.
            var partial = new HolfuyViewModel(JsonConvert.DeserializeObject<HolfuyViewModel.Root>("{\"updated\": \"<b>5</b>\"}"));
            Assert.True(partial.WindSpeed.IsEmpty);
            Assert.True(partial.WindDirection.IsEmpty);
            // No number in "updated": Date stays unset.
            Assert.Equal(default, new HolfuyViewModel(JsonConvert.DeserializeObject<HolfuyViewModel.Root>("{\"dir\": 90, \"updated\": \"pas de date\"}")).Date);
        }

        class FakeBuoyManager : IBuoyManager
        {
            public Dictionary<string, BuoyData> Data = new Dictionary<string, BuoyData>();
            public List<BuoyStation> Stations = new List<BuoyStation>();
            /// <summary>
            /// A station number with no entry gives null, the same as a station without data.
            /// </summary>
            public BuoyData GetStationData(string number, bool cacheOnly) => Data.TryGetValue(number, out var d) ? d : null;
            /// <summary>
            /// The same list comes back whatever the position and distance, so the 300 km cut in
            /// the test below comes from the widget.
            /// </summary>
            public List<BuoyStation> GetNearestCetmefStations(LatLon ll, Distance maxDistance) => Stations;
        }

        [Fact]
        public void B7_BuoyWidgetUsesTheFirstNearbyBuoyWithData()
        {
            var manager = new FakeBuoyManager();
            // The order matters: the first station has no data, the second has data but is far
            // away, and the third qualifies.
            manager.Stations.Add(new BuoyStation("Anglet", "06402", "a", new LatLon(43.53, -1.61)));     // down
            manager.Stations.Add(new BuoyStation("Faraway", "99999", "f", new LatLon(10, 10)));         // beyond 300 km
            manager.Stations.Add(new BuoyStation("Cap Ferret", "03302", "c", new LatLon(44.65, -1.45)));
            DateTime now = DateTime.UtcNow;
            var far = new BuoyData();
            far.Items.Add(new BuoyDataItem { Date = now, H3 = 5, Th3 = 9, DirPeak = 10 });
            manager.Data["99999"] = far;
            var data = new BuoyData();
            float[] h3 = { 1, 2, 2.97f };
            for (int i = 0; i < 3; i++)
                data.Items.Add(new BuoyDataItem { Date = now.AddMinutes(30 * (i - 2)), H3 = h3[i], Th3 = 12, DirPeak = 285 });
            manager.Data["03302"] = data;

            BuoyWidgetViewModel vm = BuoyWidgetViewModel.CreateFromSurfSpot(Spot(), manager);

            Assert.Equal("Cap Ferret", vm.BuoyName);
            Assert.Equal("La bouée Cap Ferret remplace temporairement la bouée Anglet qui est en panne.", vm.BuoyReplacementWarningText);
            // The latest raw reading, 2.97, splits into "2" and ".9", so the decimal is cut, not
            // rounded.
            Assert.Equal(("2", ".9", "12s", 285f), (vm.WaveHeightTextInteger, vm.WaveHeightTextDecimal, vm.WavePeriodText, vm.WaveDirectionDegree));
            Assert.Equal("En Direct", vm.StatusInformation.StatusDescription);
            // Smoothed with weights 1-4-1 (the ends have a single neighbour).
            Assert.Equal(new[] { 1.2f, 1.995f, 2.776f }, vm.WaveHeights.Select(w => (float)Math.Round(w.WaveHeightMeter, 3)));
            long e0 = SuperDate.ToEpoch(data.Items[0].Date);
            // The epochs step by 1800 s, one per 30 minute reading.
            Assert.StartsWith($"var tepochsBuoy=[{e0},{e0 + 1800},{e0 + 3600}]; var valuesBuoy=[1.2,1.99", vm.GraphValuesForJavaScript);

            // The status is worked out from UpdateDate, so changing it after construction changes
            // the status.
            vm.UpdateDate = now.AddHours(-2);
            Assert.Equal(("En Retard (90 mn)", "orange"), (vm.StatusInformation.StatusDescription, vm.StatusInformation.ColorCssString));
            vm.UpdateDate = now.AddDays(-40);
            Assert.Equal(("En Panne", "Cette bouée est en panne"), (vm.StatusInformation.StatusDescription, vm.StatusInformation.Details));

            // With no nearby station left that has data, the widget is not created.
            manager.Data.Remove("03302");
            Assert.Null(BuoyWidgetViewModel.CreateFromSurfSpot(Spot(), manager));
        }

        [Fact]
        public void B7_WaterTemperatureWidgetReadsTheDalFromTheKernel()
        {
            // Stale is static, so it is set here and reset at the end, since a failed run can
            // leave it true.
            FakeWaterTemperatureDAL.Stale = false;
            WaterTemperatureWidgetViewModel vm = WaterTemperatureWidgetViewModel.CreateFromSurfSpot(Spot());

            Assert.Equal(14.3f, vm.WaterTemperatureValue);
            // 14 today minus 12 a week ago gives 2.
            Assert.Equal(2f, vm.WaterTemperatureDeltaSince7Days, 4);   // 14 today against 12 a week ago
            Assert.Equal(1f, vm.WaterTemperatureDeltaWithin4days, 4);  // 15 in four days
            // 45 points every 6 hours span 44 × 6 h = 11 days, ends included.
            Assert.Equal(45, vm.Temperatures.Count);
            Assert.Equal(12f, vm.Temperatures[0].TemperatureCelcius);
            vm.WaterTemperatureValue = 12.2f;
            // Setting the value updates the split text: 12.2 shows as "12" and ".2°".
            Assert.Equal(("12", ".2°"), (vm.WaterTemperatureBigPart, vm.WaterTemperatureSmallPart));

            FakeWaterTemperatureDAL.Stale = true;
            // A series that ends two days after its start makes the widget return null.
            Assert.Null(WaterTemperatureWidgetViewModel.CreateFromSurfSpot(Spot()));
            FakeWaterTemperatureDAL.Stale = false;
        }

        [Fact]
        public void B7_SunriseAndSunsetOfTodayAtTheSpot()
        {
            SunSetRiseWidgetViewModel vm = SunSetRiseWidgetViewModel.CreateFromSpot(Spot());
            // The times are local to the spot, so today is taken as the Paris date.
            DateTime localToday = new SuperTimeZone("Europe/Paris").ConvertFromUtc(DateTime.UtcNow).Date;
            Assert.Equal(localToday, vm.SunRise.Date);
            Assert.Equal(localToday, vm.SunSet.Date);
            // The ranges are wide enough for any season at this latitude.
            Assert.InRange(vm.SunRise.TimeOfDay.TotalHours, 5.5, 9);
            Assert.InRange(vm.SunSet.TimeOfDay.TotalHours, 16.5, 22.5);
            Assert.Equal(vm.SunSet.Hour + ":" + vm.SunSet.Minute.ToString("00"), vm.SunsetText);
        }

        [Fact]
        public void B7_RssMergeDropsDuplicatesAndSortsNewestFirst()
        {
            RssPost Post(string title, string link, int day, string content = "x") =>
                new RssPost { Title = title, Link = link, Content = content, Date = new DateTime(2024, 1, day) };
            var posts = new RssPostCollection(new List<RssPost> { Post("b", "lb", 1), Post("a", "la", 2) });
            RssPost updatedA = Post("a", "la2", 3, "y");

            // Incoming, "b" repeats a title with the same content, "c" is new, and "a" is a newer
            // copy with other content.
            posts.MergeFromOther(new List<RssPost> { Post("b", "other", 1), Post("c", "lc", 4), updatedA }, out _);

            // Newest first: c on day 4, a on day 3, b on day 1.
            Assert.Equal(new[] { "c", "a", "b" }, posts.Select(p => p.Title));
            Assert.Same(updatedA, posts[1]);      // same title: the newer copy replaces the old one
            Assert.Equal("lb", posts[2].Link);    // same title and content: the incoming copy is ignored
        }
    }

    /// <summary>Water temperatures for the widget, handed to MelnerioNinject by the module below.</summary>
    public class FakeWaterTemperatureDAL : IWaterTemperatureDAL
    {
        /// <summary>
        /// Static, because the kernel creates the instance and the tests cannot reach it.
        /// </summary>
        public static bool Stale;

        /// <summary>
        /// Gives 14.3 °C for any spot and date.
        /// </summary>
        public Temperature GetWaterTemperature(int surfSpotFID, DateTime aboutDate) => Temperature.FromCelcius(14.3f);

        /// <summary>Every 6 h over the period: 12 °C the first day, 15 °C the last, 14 °C between.</summary>
        public List<Tuple<DateTime, Temperature>> GetWaterTemperatures(int surfSpotFID, DateMinMax period)
        {
            var list = new List<Tuple<DateTime, Temperature>>();
            // When Stale is set, the series ends two days after the start instead of at
            // period.Max.
            DateTime end = Stale ? period.Min.AddDays(2) : period.Max;
            for (DateTime t = period.Min; t <= end; t = t.AddHours(6))
                list.Add(Tuple.Create(t, Temperature.FromCelcius(t < period.Min.AddDays(1) ? 12 : t > end.AddDays(-1) ? 15 : 14)));
            return list;
        }

        public void DeleteAllBefore(DateTime date) => throw new NotSupportedException();
        public WaterTemperature? GetFromDb(DateTime date, int spotFID) => throw new NotSupportedException();
        public bool InsertOrUpdate(List<WaterTemperature> waterTemps) => throw new NotSupportedException();
    }

    /// <summary>Found by MelnerioNinject's kernel, which loads the modules of the Obviria*.dll assemblies.</summary>
    public class TestModule : Ninject.Modules.NinjectModule
    {
        public override void Load()
        {
            // The binding makes the kernel hand this class to any code that asks for
            // IWaterTemperatureDAL.
            Bind<IWaterTemperatureDAL>().To<FakeWaterTemperatureDAL>();
        }
    }
}
