using System;
using System.Linq;
using Obviria.BusinessObjects;
using Obviria.Core;
using ReefExplorer;
using Xunit;

namespace Obviria.Tests
{
    // B3: the per-spot forecast bundle (SurfSpotData) and its mixed series.
    public class ForecastBundleTests
    {
        static readonly DateTime Start = DateTime.UtcNow.Date;

        static WeatherItemFlow Weather(int modelFID, int hours, float ventU, float ventV)
        {
            var flow = new WeatherItemFlow(modelFID);
            for (int h = 0; h < hours; h++)
                flow.Add(new WeatherItem { DataModelFID = modelFID, Date = Start.AddHours(h), VentU = ventU, VentV = ventV, Temperature = 15 + h % 5 });
            return flow;
        }

        static Swell Filtered(int modelFID, int fromHour, int hours, float hs, DateTime production)
        {
            var swell = new Swell(modelFID, Swell.SwellType.Filtered, 0);
            for (int h = fromHour; h < fromHour + hours; h++)
                swell.Add(new SwellItem(hs, 270, 12, 0, 0, 0, 0, 0, production, Start.AddHours(h), modelFID));
            return swell;
        }

        [Fact]
        public void B3_BundleMixesModelsInPriorityOrderAndFeedsTheScorer()
        {
            var surfSpot = SurfSpot.CreateMinimal("Plage", LatLon.LabenneOcean, Angle.FromDeg(90), null);
            surfSpot.OffshoreWindFromWhichBlowing = Angle.FromDeg(270);     // CreateMinimal sends its heading to LocalCoastHeading
            var spot = surfSpot.GetMiniSurfSpot();
            var weather = new MultiWeatherItemFlow();
            weather.Add(Weather(DataModel.GFS, 96, -3, 0));     // 4 days, wind towards the west
            weather.Add(Weather(DataModel.AROME, 36, 3, 0));    // 36 h, wind towards the east
            var swells = new SwellList();
            swells.Add(Filtered(1, 0, 96, 1.2f, Start));
            swells.Add(Filtered(2, 24, 96, 2.0f, Start));
            swells.Add(new Swell(3, Swell.SwellType.Raw, 0));
            var data = new SurfSpotData(spot, weather, swells);

            // AROME first, then GFS only after AROME's last date.
            WeatherItemFlow mixed = data.MixedWeather;
            Assert.Equal(-1, mixed.DataModelFID);
            Assert.Equal(96, mixed.Items.Count);
            Assert.All(mixed.Items.Take(36), i => Assert.Equal(DataModel.AROME, i.DataModelFID));
            Assert.All(mixed.Items.Skip(36), i => Assert.Equal(DataModel.GFS, i.DataModelFID));

            // The first filtered swell wins on shared dates; the second extends it.
            Swell mixedSwell = data.MixedSwellFiltered;
            Assert.Equal(-1, mixedSwell.DataModelFID);
            Assert.Equal(120, mixedSwell.Count);
            Assert.Equal(1.2f, mixedSwell.FindSwellItem(Start.AddHours(95)).Hs);
            Assert.Equal(2.0f, mixedSwell.FindSwellItem(Start.AddHours(96)).Hs);
            Assert.Empty(data.MixedSwellRaw);

            // The minimal spot's offshore heading reaches the scorer through the bundle.
            SwellAndWind sw = data.CreateSwellAndWind();
            Assert.Equal(90, sw.Wind[0].WindHeading.Degree360, 3);
            Assert.Equal(270, sw.Wind[40].WindHeading.Degree360, 3);
            Assert.Equal(90, data.SurfSpot.OffshoreWindHeading.Degree360, 3);
            var day = SuperDate.FromUtcDate(SuperTimeZone.Utc, Start);
            int stars = new Evaluateur(data.SurfSpot.OffshoreWindHeading, Evaluateur.EvaluateurStyle.Normal).EvalueJourEtoiles(day, sw);
            Assert.Equal(3, stars);
        }

        [Fact]
        public void B3_StaleSwellIsDroppedAndInvalidWindStopsAModel()
        {
            var spot = new MiniSurfSpot { FID = 3, OffshoreWindHeading = Angle.FromDeg(90) };
            var weather = new MultiWeatherItemFlow();
            var arome = Weather(DataModel.AROME, 36, 3, 0);
            arome.Items[10].VentU = DataMatrix.NoData;          // AROME stops at its 11th item
            weather.Add(arome);
            weather.Add(Weather(DataModel.GFS, 48, -3, 0));
            var swells = new SwellList();
            swells.Add(Filtered(1, 0, 48, 1.0f, Start.AddDays(-4)));  // produced 4 days ago
            swells.Add(Filtered(2, 24, 48, 2.0f, Start));
            var data = new SurfSpotData(spot, weather, swells);

            // AROME's 10 good items are kept, but it does not push the cut-off: GFS fills all 48 h.
            var mixed = data.MixedWeather;
            Assert.Equal(58, mixed.Items.Count);
            Assert.Equal(10, mixed.Items.Count(i => i.DataModelFID == DataModel.AROME));

            // The stale first swell is dropped and the newer one restarts the mix.
            Assert.Equal(48, data.MixedSwellFiltered.Count);
            Assert.Equal(Start.AddHours(24), data.MixedSwellFiltered.FirstDate);

            // A single flow already mixed (FID -1) is returned as is.
            var premixed = new MultiWeatherItemFlow();
            premixed.Add(mixed);
            Assert.Same(mixed, new SurfSpotData(spot, premixed, swells).MixedWeather);

            // A missing temperature (9999) falls back to the item's max, and a missing max is skipped.
            var temperatures = Weather(DataModel.GFS, 1, 3, 0);
            temperatures.Add(new WeatherItem { DataModelFID = DataModel.GFS, Date = Start.AddHours(1), Temperature = 9999, TemperatureMin = 9999, TemperatureMax = 9999 });
            Assert.Equal((15.0, 15.0), temperatures.GetTemperatureMinMax(null, null));
        }

        [Fact]
        public void B3_SevenDummyDaysMakeAFullBundle()
        {
            var data = SurfSpotData.Create7DummyDays(DateTime.UtcNow);

            Assert.Equal(168, data.MixedWeather.Items.Count);
            Assert.Equal(168, data.CreateSwellAndWind().Wind.Count);
            // Both dummy swells were produced today: the first wins on every shared date.
            Swell swell = data.MixedSwellFiltered;
            Assert.Equal(168, swell.Count);
            Assert.Equal(2.0f, swell[0].Hs, 3);
            Assert.True(data.IsValidSwell);
            Assert.Equal(3, data.MainSwellModelFID);

            // Produced 10 days ago: every merge restarts, leaving the second dummy swell.
            var old = SurfSpotData.Create7DummyDays(DateTime.UtcNow.AddDays(-10));
            Assert.Equal(8.3f, old.MixedSwellFiltered[0].Hs, 3);
            Assert.False(old.IsValidSwell);
        }
    }
}
