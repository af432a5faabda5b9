/*
 * Tests the two transfer formats for forecast data. Each format has a helper that sends a
 * SurfSpotData out and reads it back. The main test runs the same checks on both paths over seven
 * dummy days. For the text format it also checks the raw output. Two more tests cover rejecting
 * other text versions and reading a hand-written JSON payload that has only the GFS flow and no
 * swell.
 */
using System;
using System.IO;
using System.Linq;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.WidgetImageFactory;
using Xunit;

namespace ObviriaWidgetImageFactory.Tests
{
    // W3: the forecast transfer formats, JSON (SurfSpotDataJson) and text (SurfSpotDataSerializer2000).
    public class FormatTests
    {
        /// <summary>
        /// This is today's UTC midnight, so the test never depends on a fixed date. It is used both
        /// to build the data and in the expected text header.
        /// </summary>
        static readonly DateTime Start = DateTime.UtcNow.Date;

        /// <summary>
        /// The chain is FromBO, then Serialize, then Deserialize, then ToBO, so one call tests both
        /// the DTO mapping and the JSON serializer.
        /// </summary>
        static SurfSpotData ThroughJson(SurfSpotData data) =>
            ObviriaJSonSerializer.Deserialize<SurfSpotDataJson>(ObviriaJSonSerializer.Serialize(SurfSpotDataJson.FromBO(data))).ToBO();

        static SurfSpotData ThroughText(SurfSpotData data, out string text)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            SurfSpotDataSerializer2000.WriteSurfSpotData(data, writer);
            // StreamWriter buffers its output, so without this Flush the stream could still be
            // empty when ToArray and the reader run.
            writer.Flush();
            text = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            // Rewinding the stream lets the reader start at the version header that was just
            // written.
            stream.Position = 0;
            return SurfSpotDataSerializer2000.ReadSurfSpotData(new StreamReader(stream));
        }

        [Fact]
        public void W3_ForecastRoundTripsThroughBothFormats()
        {
            var data = SurfSpotData.Create7DummyDays(Start);
            // This is set before the loop so both passes see it, and a later check requires it to
            // come back as 9999.
            data.MultiWeatherFlow.Items[0].Items[3].Temperature = 9999;     // a missing value
            // These items are taken from the source so they can be compared with the items at the
            // same indexes after the round trip.
            WeatherItem w0 = data.MultiWeatherFlow.Items[0].Items[20];
            SwellItem s0 = data.Swells[1][30];

            // The same checks run for both formats; text stays null in the JSON pass and is only
            // read in the text pass.
            foreach (bool json in new[] { true, false })
            {
                string text = null;
                var back = json ? ThroughJson(data) : ThroughText(data, out text);

                Assert.Equal(1, back.SurfSpot.FID);
                Assert.Equal("Europe/Paris", back.SurfSpot.TimeZoneIana);
                Assert.Equal(10.0, back.SurfSpot.Position.Latitude, 6);
                Assert.Equal(10.0, back.SurfSpot.Position.Longitude, 6);
                Assert.Equal(45.0, back.SurfSpot.OffshoreWindHeading.Degree360, 2);

                // Assert.Single checks that there is exactly one flow and returns it.
                WeatherItemFlow flow = Assert.Single(back.MultiWeatherFlow.Items);
                // This is 168 items, one per hour over seven days.
                Assert.Equal(168, flow.Items.Count);
                WeatherItem w = flow.Items[20];
                Assert.Equal(w0.Date, w.Date);
                Assert.Equal(w0.VentU, w.VentU, 3);
                Assert.Equal(w0.VentV, w.VentV, 3);
                Assert.Equal(w0.CloudCover, w.CloudCover, 1.0);     // the text keeps whole percents
                Assert.Equal(w0.Precipitation, w.Precipitation);
                Assert.Equal(w0.TemperatureMin, w.TemperatureMin, 2);
                Assert.Equal(9999, flow.Items[3].Temperature);

                Assert.Equal(2, back.Swells.Count);
                SwellItem s = back.Swells[1][30];
                Assert.Equal(s0.Date, s.Date);
                Assert.Equal(s0.Hs, s.Hs, 2);
                Assert.Equal(s0.Dir, s.Dir, 2);
                Assert.Equal(s0.Tp, s.Tp, 2);
                // The mixed swell the surfometer draws comes back the same.
                Assert.Equal(data.MixedSwellFiltered.Select(i => Math.Round(i.Hs, 2)), back.MixedSwellFiltered.Select(i => Math.Round(i.Hs, 2)));

                if (!json)
                {
                    // Text: hour offsets from the first item, missing values as empty fields, sea heights kept.
                    Assert.StartsWith("[Version]1", text);
                    Assert.Contains("[Weather]1;" + DateTimeFormatter.Formatte10Digits(Start) + ";168", text);
                    Assert.Contains("\n3;0;1;1;0;30;30;30;30;0;30;20;;", text);
                    // Hs1 is only checked in the text pass.
                    Assert.Equal(data.Swells[1][30].Hs1, s.Hs1, 2);
                }
            }
        }

        [Fact]
        public void TextReaderWantsVersionOne()
        {
            // Assert.Throws<Exception> matches the exact type Exception, so a subclass thrown here
            // would fail the test.
            var ex = Assert.Throws<Exception>(() => SurfSpotDataSerializer2000.ReadSurfSpotData(new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("[Version]2\n")))));
            Assert.Contains("versions", ex.Message);
        }

        [Fact]
        public void JsonWithOnlyTheGfsFlowShortLinesAndNoSwellReads()
        {
            // Ten-field weather lines, the weather under "GfsWeatherFlow" only, no swell at all.
            long epoch = SuperDate.ToEpoch(Start);
            // The same epoch is used for both date fields, so the item's date must come back equal
            // to Start.
            string json = "{\"SurfSpot\":{\"FID\":7,\"TimeZoneIana\":\"Europe/Paris\",\"Position\":{\"Latitude\":43.5,\"Longitude\":-1.5},"
                + "\"OffshoreWindHeading\":{\"AngleRad\":1.0}},\"GfsWeatherFlow\":{\"DataModelFID\":1,\"Items\":[\""
                + epoch + ";7;1;" + epoch + ";1.5;-2;40;0;11;19\"]},\"Swells\":[]}";
            var data = ObviriaJSonSerializer.Deserialize<SurfSpotDataJson>(json).ToBO();

            Assert.Equal(-1.5, data.SurfSpot.Position.Longitude);
            // The 1 passed here matches the DataModelFID in the payload.
            WeatherItem item = Assert.Single(data.GetWeather(1).Items);
            Assert.Equal(Start, item.Date);
            Assert.Equal(-2f, item.VentV);
            Assert.Equal(19f, item.TemperatureMax);
            Assert.True(DataMatrix.IsNoData(item.Temperature));
            // With no swells at all, the mixed swell comes back null rather than empty.
            Assert.Null(data.MixedSwellFiltered);
            // And such a spot, without swell, goes back out and in again.
            Assert.Single(ThroughJson(data).MultiWeatherFlow.Items);
        }
    }
}
