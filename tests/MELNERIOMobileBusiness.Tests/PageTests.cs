using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using GenDrawing;
using MELNERIO.Mobile.Business;
using MELNERIO.Mobile.Business.Pages;
using Newtonsoft.Json.Linq;
using Obviria.Core;
using SurfReport;
using Xunit;

namespace MELNERIOMobileBusiness.Tests
{
    [Collection("Magma")]
    public class PageTests
    {
        readonly Server _Server;

        public PageTests(Server server)
        {
            _Server = server;
        }

        static IEnumerable<GenColor> Pixels(GenBitmap bitmap)
        {
            for (int y = 0; y < bitmap.Height; y += 3)
                for (int x = 0; x < bitmap.Width; x += 3)
                    yield return bitmap.GetPixel(x, y);
        }

        static int Colours(GenBitmap bitmap) => Pixels(bitmap).Select(c => c.HexColor).Distinct().Count();

        [Fact]
        public void A2_ZonesPageGroupsFavoritesAndRegionsAndOpensPages()
        {
            var page = new PageZones();
            Assert.Equal(new[] { "Favoris", "Régions" }, page.Groups.Select(g => g.Title));
            Assert.Contains(page.Groups[0], row => row.Spot.FID == 1292);
            var regions = page.Groups[1];
            var map = Assert.IsType<PageItemCustom>(regions[0].PageZoneItem);
            Assert.Equal(("Map", "Obviria.Maui.Views.MapPage, Obviria.Maui"), (map.Text, map.PageClass));
            Assert.Equal(new[] { "Landes", "Pays Basque" }, regions.Skip(1).Select(r => r.Title));
            Assert.Equal(new[] { true, true, false }, regions.Select(r => r.IsNotLastInGroup));
            Assert.Equal(Magma.ObviriaRootUrl + "/img/basque.png", ((PageZoneItemZone)regions[2].PageZoneItem).TileImageUri.AbsoluteUri);

            var spots = Assert.IsType<PageSpots>(PageFactory.CreateFromBusinessObject(SurfZone.Favorite));
            Assert.True(PreferencesDAL.ReadPreferences().StartupSurfSpotIsFavorite_v22);
            Assert.IsType<PageSpots>(PageFactory.CreateFromBusinessObject(regions[2].Zone));
            Assert.False(PreferencesDAL.ReadPreferences().StartupSurfSpotIsFavorite_v22);
            var forecast = Assert.IsType<PageSurfometerWaw>(PageFactory.CreateFromBusinessObject(Magma.SurfSpotList.Get(1300)));
            Assert.Equal("Grande Plage", forecast.Title);
            Assert.Equal(1300, PreferencesDAL.ReadPreferences().StartupSurfSpotFID_v22);
        }

        [Fact]
        public void A3_SpotsOfAZoneAndStarToggleSavedToTheFavoritesFile()
        {
            var landes = Magma.SurfZoneList.First(z => z.FID == 11);
            var page = new PageSpots(landes);
            Assert.Equal("Landes", page.Title);
            Assert.Equal(new[] { 1292, 1293 }, page.SurfSpotList.Select(s => s.FID));

            var estagnots = page.SurfSpotList[1];
            int changes = 0;
            Action changed = () => changes++;
            Magma.FavoritesChanged += changed;
            try
            {
                page.SetFavorite(estagnots, true);
                List<SurfSpot> saved = FavoriteSpotsDAL.ReadFavoriteSpots();
                SurfSpot back = saved.Single(s => s.FID == 1293);
                Assert.Equal(("Les Estagnots", "Seignosse", 11), (back.Name, back.City, back.ZoneFid));
                Assert.Equal(estagnots.Position.Latitude, back.Position.Latitude, 6);
                Assert.True(page.IsFavorite(back));                                    // equal by FID
                Assert.Contains(estagnots, new PageSpots(SurfZone.Favorite).SurfSpotList);
                var row = new PageZones().Groups[0].Single(r => r.Spot.FID == 1293);
                Assert.Equal("Seignosse", row.SubTitle);                               // city differs from the name
            }
            finally
            {
                page.SetFavorite(estagnots, false);
                Magma.FavoritesChanged -= changed;
            }
            Assert.Equal(2, changes);
            Assert.DoesNotContain(FavoriteSpotsDAL.ReadFavoriteSpots(), s => s.FID == 1293);
        }

        static List<PageSurfometerState> StartAndWait(PageSurfometerWaw page)
        {
            var states = new List<PageSurfometerState>();
            var done = new ManualResetEventSlim();
            page.StateChanged += () =>
            {
                lock (states) states.Add(page.State);
                if (page.State >= PageSurfometerState.LoadedFromInternet) done.Set();
            };
            page.Start();
            Assert.True(done.Wait(30000));
            return states;
        }

        [Fact]
        public void A4_ForecastPageLoadsFromTheServerThenFromTheCacheAndDrawsTheSurfometer()
        {
            var spot = Magma.SurfSpotList.Get(1292);
            var page = new PageSurfometerWaw(spot);
            Assert.Equal(new[] { PageSurfometerState.Loading, PageSurfometerState.GettingFromInternet, PageSurfometerState.LoadedFromInternet }, StartAndWait(page));
            Assert.Equal(168, page.SurfSpotData.MultiWeatherFlow.Items[0].Items.Count);
            Assert.Equal(87, page.SurfDaysContainer.Get(0).Coefficient);
            Assert.Null(page.SurfDaysContainer.Get(2));                                // no image: dropped
            Assert.Equal(2, page.WAWTableViewModel.WAWDays.Count);
            Assert.Equal((8, 30, 17, 15), (page.Sunsetrise.Item1.LocalDate.Hour, page.Sunsetrise.Item1.LocalDate.Minute, page.Sunsetrise.Item2.LocalDate.Hour, page.Sunsetrise.Item2.LocalDate.Minute));

            _Server.Down();
            PageSurfometerWaw offline;
            try
            {
                offline = new PageSurfometerWaw(spot);
                Assert.Equal(new[] { PageSurfometerState.Loading, PageSurfometerState.Loaded, PageSurfometerState.NoInternetConnection }, StartAndWait(offline));
            }
            finally
            {
                _Server.Up();
            }
            Assert.Equal(87, offline.SurfDaysContainer.Get(0).Coefficient);

            // One frame of the 7 days, the first in view, drawn without a GPU context.
            var canvas = new SurfometerSuperCanvas(offline.SurfSpotData, SuperDate.FromNow(SuperTimeZone.Paris).LocalMidDay, new Size2D(600, 400), 1, 7, new HourMinMax(7, 21));
            using (var bitmap = GenBitmap.FromSize(new Size2D(600, 400)))
            {
                using (var graphics = GenGraphics.FromBitmap(bitmap))
                    canvas.Draw(graphics, null);
                Assert.InRange(Colours(bitmap), 20, int.MaxValue);
                Assert.Contains(Pixels(bitmap), c => c.R > 200 && c.G > 180 && c.B < 150);    // sun and wind arrows over the blue sky
            }
        }

        [Fact]
        public void A4_ForecastPageTellsAServerErrorFromNoConnection()
        {
            lock (_Server.Routes) _Server.FailuresToServe = 1;
            var page = new PageSurfometerWaw(Magma.SurfSpotList.Get(1293));
            Assert.Equal(PageSurfometerState.InternetServerIsDown, StartAndWait(page).Last());
        }

        [Fact]
        public void A5_DaysFromTheXmlWithTidesStarsAndComment()
        {
            var days = MELNERIOXmlParser.ParseMELNERIOSpotXml(new MemoryStream(Encoding.UTF8.GetBytes(Server.DaysXml)));
            SurfDay today = days.Get(0);
            Assert.Equal(("06:12", "18:40", "00:05", "12:30"), (today.HighTide1, today.HighTide2, today.LowTide1, today.LowTide2));
            Assert.Equal(("★★☆", "Belles conditions"), (today.Title, today.Description));
            Assert.Equal(("☆☆☆", "Flat"), (days.Get(1).Title, days.Get(1).Description));
            Assert.Equal(Server.Today, today.StartOfDayUtc);
            Assert.Null(MELNERIOXmlParser.ParseMELNERIOSpotXml(new MemoryStream(Encoding.UTF8.GetBytes("<Spot><Day>"))));

            // Paris midnight is 23:00 UTC the day before: the name is the local day's.
            var monday = new SurfDay(SuperDate.FromLocalDate(SuperTimeZone.Paris, new DateTime(2026, 12, 14)), 0);
            Assert.Equal("Lundi 14", monday.DayName);
        }

        [Fact]
        public void A9_BuoyWaterTemperatureAndSunChartsFromTheServer()
        {
            var spot = Magma.SurfSpotList.Get(1292);
            var sun = new PageSunSetRise(spot);
            var started = new ManualResetEventSlim();
            sun.Started += started.Set;
            Assert.True(sun.Start(false));
            Assert.True(started.Wait(30000));
            Assert.Equal(Server.LocalToday.AddHours(17.25), sun.ViewModel.SunSet);

            string Series(IEnumerable<float> values) => "," + string.Join(",", values) + ",";
            string data = SurfReportServer.DefaultDataFolder;
            var anglet = JObject.Parse(File.ReadAllText(Path.Combine(data, "Buoys", "06402.json")))["Items"];
            var landes = JArray.Parse(File.ReadAllText(Path.Combine(data, "WaterTemperatures", "11.json")));
            var standIn = new SurfReportServer();
            standIn.Start(0);
            string root = Magma.ObviriaRootUrl;
            Magma.ObviriaRootUrl = standIn.BaseUrl;
            try
            {
                var buoy = new PageBuoy(spot);
                Assert.True(buoy.Start(false));
                var model = buoy.BuoyWidgetViewModel;
                Assert.Equal(("Anglet", "1", ".7", "10.2s"), (model.BuoyName, model.WaveHeightTextInteger, model.WaveHeightTextDecimal, model.WavePeriodText));
                Assert.Equal(Series(anglet.Select(r => (float)r["H3"])), Series(model.RawWaveHeights.Select(h => h.WaveHeightMeter)));
                using (var bitmap = buoy.OnDraw(new Size2D(400, 300)))
                    Assert.Contains(Pixels(bitmap), c => c.HexColor == GenColor.FromArgb(94, 188, 255).HexColor);

                var water = new PageWaterTemperature(spot);
                Assert.True(water.Start(false));
                var temperatures = water.ViewModel.Temperatures;
                Assert.InRange(temperatures.Count, landes.Count - 1, landes.Count);           // the 11 days about today
                Assert.Contains(Series(temperatures.Select(t => t.TemperatureCelcius)), Series(landes.Select(r => (float)r["Celcius"])));
                using (var bitmap = water.OnDraw(new Size2D(400, 300)))
                    Assert.InRange(Colours(bitmap), 10, int.MaxValue);
            }
            finally
            {
                Magma.ObviriaRootUrl = root;
                standIn.Stop();
            }
        }
    }
}
