/*
 * Checks the app's pages against the shared Server fixture. It covers the forecast page's load
 * states when online, offline and after a server error, then the XML day parser, then the sun,
 * buoy and water-temperature pages with their drawn charts. Pixels samples every third pixel in
 * each direction, and Colours counts the distinct colours in that sample. StartAndWait records
 * each state change until the page reaches LoadedFromInternet or a later state. Tests that take
 * the server down bring it back in a finally block.
 */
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

        /// <summary>
        /// Stepping by 3 in both directions reads about a ninth of the pixels.
        /// </summary>
        static IEnumerable<GenColor> Pixels(GenBitmap bitmap)
        {
            for (int y = 0; y < bitmap.Height; y += 3)
                for (int x = 0; x < bitmap.Width; x += 3)
                    yield return bitmap.GetPixel(x, y);
        }

        static int Colours(GenBitmap bitmap) => Pixels(bitmap).Select(c => c.HexColor).Distinct().Count();

        static List<PageSurfometerState> StartAndWait(PageSurfometerWaw page)
        {
            var states = new List<PageSurfometerState>();
            var done = new ManualResetEventSlim();
            // StateChanged may fire off the test thread, so the list is locked. Done is set at the
            // first state ordered at or after LoadedFromInternet, and the offline and server-error
            // outcomes also satisfy this.
            page.StateChanged += () =>
            {
                lock (states) states.Add(page.State);
                if (page.State >= PageSurfometerState.LoadedFromInternet) done.Set();
            };
            page.Start();
            // The 30 s bound makes a page that never settles fail the test instead of hanging it.
            Assert.True(done.Wait(30000));
            return states;
        }

        [Fact]
        public void A4_ForecastPageFallsBackToTheCacheWhenTheServerIsDown()
        {
            var spot = Magma.SurfSpotList.Get(1292);
            var page = new PageSurfometerWaw(spot);
            Assert.Equal(PageSurfometerState.LoadedFromInternet, StartAndWait(page).Last());
            Assert.Null(page.SurfDaysContainer.Get(2));                                // no image: dropped

            _Server.Down();
            PageSurfometerWaw offline;
            try
            {
                offline = new PageSurfometerWaw(spot);
                // With the server down, the page first shows the cached days (Loaded) and then
                // reports NoInternetConnection.
                Assert.Equal(new[] { PageSurfometerState.Loading, PageSurfometerState.Loaded, PageSurfometerState.NoInternetConnection }, StartAndWait(offline));
            }
            finally
            {
                _Server.Up();
            }
            Assert.Equal(87, offline.SurfDaysContainer.Get(0).Coefficient);
        }

        [Fact]
        public void A4_ForecastPageTellsAServerErrorFromNoConnection()
        {
            // The next request fails once, and the page reports that as InternetServerIsDown
            // rather than NoInternetConnection.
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
            // Day 1 leaves the tides and coefficient out: it has none, not day 0's.
            Assert.Equal(("", "", -1), (days.Get(1).HighTide1, days.Get(1).LowTide2, days.Get(1).Coefficient));
            Assert.Equal(Server.Today, today.StartOfDayUtc);
            // Truncated XML gives null instead of throwing.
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
            // 17.25 hours after local midnight is a sunset at 17:15.
            Assert.Equal(Server.LocalToday.AddHours(17.25), sun.ViewModel.SunSet);

            // Wrapping the series in commas makes Contains match whole numbers only, never part of
            // a number.
            string Series(IEnumerable<float> values) => "," + string.Join(",", values) + ",";
            string data = SurfReportServer.DefaultDataFolder;
            var anglet = JObject.Parse(File.ReadAllText(Path.Combine(data, "Buoys", "06402.json")))["Items"];
            var landes = JArray.Parse(File.ReadAllText(Path.Combine(data, "WaterTemperatures", "11.json")));
            // A second server is started, and ObviriaRootUrl is pointed at its BaseUrl. The
            // finally block restores the URL and stops this server.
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
                // The raw wave heights must equal the file's H3 values, in the same order.
                Assert.Equal(Series(anglet.Select(r => (float)r["H3"])), Series(model.RawWaveHeights.Select(h => h.WaveHeightMeter)));
                using (var bitmap = buoy.OnDraw(new Size2D(400, 300)))
                    Assert.Contains(Pixels(bitmap), c => c.HexColor == GenColor.FromArgb(235, 247, 255).HexColor);      // the area under the curve
                // These dimensions give the taller-than-wide case that ChartTests also renders.
                using (var bitmap = buoy.OnDraw(new Size2D(300, 600)))                        // taller than wide: scale step 0.5
                    Assert.Contains(Pixels(bitmap), c => c.HexColor == GenColor.FromArgb(235, 247, 255).HexColor);      // the area under the curve

                var water = new PageWaterTemperature(spot);
                Assert.True(water.Start(false));
                var temperatures = water.ViewModel.Temperatures;
                Assert.InRange(temperatures.Count, landes.Count - 1, landes.Count);           // the 11 days about today
                // The file's Celsius values must appear as one run in the page's series.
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
