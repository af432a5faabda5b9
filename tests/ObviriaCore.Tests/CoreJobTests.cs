/*
 * Exercises the core library one job per test: grid storage, transforms and analysis, KML output,
 * swell tracking, dates and time zones, command lines, units, JSON, tiles and projections, and the
 * logger. Ramp is the shared grid fixture: each cell holds its column index, so expected values in
 * the grid tests are column numbers or averages of them. Run is the fixed forecast time stamped on
 * grids and swell eyes; Eye offsets it by three hours per step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.CoreUnits;
using Obviria.SwellTracking;
using ReefExplorer;
using Xunit;

// Logger and the tile/track id counters are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObviriaCore.Tests
{
    /// <summary>
    /// One test per Core job, C1 to C11.
    /// </summary>
    public class CoreJobTests
    {
        static readonly DateTime Run = new DateTime(2024, 7, 14, 6, 0, 0, DateTimeKind.Utc);

        /// <summary>Grid over lon 0..9, lat 50..43 (1° cells) whose value is the column number.</summary>
        internal static DataMatrix Ramp(int width = 10, int height = 8)
        {
            // The corners are the first and last cells, so the span is size-1 degrees and spacing
            // stays 1° for any size: Ramp(3,2) covers lon 0..2 and lat 50..49.
            var bb = BoundingBox.CreateFromPositionsAndCheck(new LatLon(50, 0), new LatLon(50 - (height - 1), width - 1));
            var m = DataMatrix.CreateEmptyFromSizeAndBoundingBox(bb, new Size2D(width, height), DataTypeAlternatives.GlobalWaveHeight, Run);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    m.SetValue(new Point2D(x, y), x);
            return m;
        }

        [Fact]
        public void C1_GridSerializationRoundTripsWithEveryCompressor()
        {
            var bb = BoundingBox.CreateFromPositionsAndCheck(LatLon.LabenneOcean, new LatLon(43.1, -1.1));
            var m = DataMatrix.CreateFakeMatrix(bb, new Size2D(7, 5), new MinMax(0, 20), 0, true, DataTypeAlternatives.GlobalWaveHeight, Run);
            // Blob format 0 must round-trip exactly; format 1 is only checked to within a
            // tolerance.
            Assert.True(DataMatrix.CreateFromBlob(m.Projection, m.ToBlob(0), Run, m.Type).IsSame(m, true));
            var v1 = DataMatrix.CreateFromBlob(m.Projection, m.ToBlob(1), Run, m.Type);
            Assert.True(v1.IsSame(m, true, 9f / 254 + 0.001f));
            // The corner cell must come back as NoData after format 1 rather than as a number.
            Assert.Equal(DataMatrix.NoData, v1.GetValue(0, 0));

            m.SetMetadata("run", "06");
            m.SetMetadata("model", "WW3 Europe");
            var compressors = new IMatrixCompressor[] { new MatrixCompressorSimpleFloat(), new MatrixCompressorSimpleFloatNoGZip(),
                new MatrixCompressorSimpleText(), new MatrixCompressorByteQuantized(), new MatrixCompressorNullEarth(0.01f) };
            var all = new MemoryStream();
            foreach (var compressor in compressors)
            {
                // Load with no compressor takes the one the header names.
                var back = DataMatrixSerializer.Load(((MemoryStream)DataMatrixSerializer.CreateStream(m, compressor)).ToArray(), null);
                // One tolerance of 0.03 is used for all five formats; the compressor's type name
                // is the failure message, naming the one that broke.
                Assert.True(back.IsSame(m, true, 0.03f), compressor.GetType().Name);
                Assert.Equal(m.Projection.Coefficients, back.Projection.Coefficients);
                Assert.Equal(DataMatrix.NoData, back.GetValue(0, 0));
                // Each Save appends to the same stream, so it ends up holding five matrices back
                // to back.
                DataMatrixSerializer.Save(m, all, compressor);
            }
            // Rewound first, or LoadMulti would start reading at the end of the written data.
            all.Position = 0;
            DataMatrixList many = DataMatrixSerializer.LoadMulti(all);
            Assert.Equal(5, many.Count);
            // Metadata set before the loop must survive every one of the five formats.
            Assert.All(many, x => Assert.Equal("06", x.Metadata["run"]));
            Assert.All(many, x => Assert.Equal("WW3 Europe", x.Metadata["model"]));

            // Five rows from Labenne eastwards: the diagnostics sample only the rows that exist,
            // and the western point outside the grid reads as NoData.
            var lines = new List<string>();
            m.DiagnosticStats(lines.Add);
            Assert.Equal(6, lines.Count);
        }

        [Fact]
        public void C2_GridTransforms()
        {
            var m = Ramp();
            // A single hole in column 4; the asserted 4 equals the mean of the columns either side
            // (3 and 5), matching the ramp.
            m.SetValue(new Point2D(4, 4), DataMatrix.NoData);
            var filled = m.FillHoles(1);
            Assert.Equal(4f, filled.GetValue(4, 4), 3);

            // The 3×3 window (-1..1) averages a cell with its neighbours that lie inside the grid.
            var smooth = filled.Smooth(1);
            // At (5,3) the window covers columns 4..6, mean 5; at row 0 the missing row above
            // leaves the mean at 5; at column 0 only columns 0 and 1 exist, mean 0.5.
            Assert.Equal(5f, smooth.GetValue(5, 3), 3);
            Assert.Equal(5f, smooth.GetValue(5, 0), 3);
            Assert.Equal(0.5f, smooth.GetValue(0, 3), 3);
            Assert.Equal(1, m.PixelDegreeSize, 6);
            // Lat 49..46 and lon 1..3 map to x = 1, y = 50-49 = 1, width 3-1 = 2, height 49-46 =
            // 3.
            Assert.Equal(new Rectangle2DF(1, 1, 2, 3), m.BoundingBoxToRectangle2D(BoundingBox.CreateFromPositionsAndCheck(new LatLon(49, 1), new LatLon(46, 3))));

            // Rectangle2D(2,1,3,3) is x, y, width, height: cell (0,0) of the clip is source column
            // 2, at lat 50-1 = 49 and lon 2.
            var clip = filled.Clip(new Rectangle2D(2, 1, 3, 3));
            Assert.Equal(new Size2D(3, 3), clip.Size);
            Assert.Equal(2f, clip.GetValue(0, 0));
            Assert.Equal(new LatLon(49, 2), clip.PointToPos(new Point2D(0, 0)));

            var reproj = filled.Reproject(BoundingBox.CreateFromPositionsAndCheck(new LatLon(49, 2.5), new LatLon(47, 6.5)), new Size2D(5, 3));
            // The target starts at lon 2.5 with 1° cells, so cell (1,1) is lon 3.5, lat 48,
            // halfway between columns 3 and 4, value 3.5.
            Assert.Equal(3.5f, reproj.GetValue(1, 1), 3);

            var resampled = filled.Resample(2);
            // Factor 2 halves 10×8 to 5×4; cell (3,2) lines up with source column 6.
            Assert.Equal(new Size2D(5, 4), resampled.Size);
            Assert.Equal(6f, resampled.GetValue(3, 2));

            // A last column and row of NoData are filled from their neighbours.
            var border = Ramp(5, 5);
            // Column 4 and row 4 become NoData, leaving holes along two edges with no neighbour on
            // their outer side.
            for (int k = 0; k < 5; k++)
            {
                border.SetValue(new Point2D(4, k), DataMatrix.NoData);
                border.SetValue(new Point2D(k, 4), DataMatrix.NoData);
            }
            border = border.FillHoles(3);
            // Both filled cells read 3: the edge column takes its inner neighbour's value and the
            // bottom row keeps the ramp.
            Assert.Equal(3f, border.GetValue(4, 3));
            Assert.Equal(3f, border.GetValue(3, 4));
        }

        [Fact]
        public void C2_GridAnalysis()
        {
            var ramp = Ramp();
            Assert.Equal((0.5f, 0f), ramp.CalculateGradient(new Point2D(3, 3)));
            Assert.Equal(0.75f, ramp.GetGradient(new Point2D(3, 3)), 3);

            // A step from 0 to 10 between columns 4 and 5 makes one front.
            var step = Ramp();
            // Columns 0..4 become 0 and 5..9 become 10.
            step.ModifyValues(v => v < 5 ? 0 : 10);
            var fronts = step.FindFronts(2);
            Assert.Single(fronts);
            // FindFronts reports 16 points for this 8-row step; FindFronts2 reports 8, all on
            // column 5, the first column of the high side.
            Assert.Equal(16, fronts[0].Count);
            var fronts2 = step.FindFronts2(2, 0.8f);
            Assert.Single(fronts2);
            Assert.Equal(8, fronts2[0].Count);
            Assert.All(fronts2[0], p => Assert.Equal(5, p.X));

            // A step at the west edge keeps its front inside the grid.
            var edge = Ramp();
            // Only column 0 stays 0, so the step lies at the grid's west edge; the asserted points
            // stay within columns 0..1.
            edge.ModifyValues(v => v < 1 ? 0 : 10);
            var edgeFront = edge.FindFronts(2).SelectMany(f => f).ToList();
            Assert.Equal(16, edgeFront.Count);
            Assert.All(edgeFront, p => Assert.InRange(p.X, 0, 1));

            // Two peaks of 5 four cells apart merge into one at their middle; a lone 4 stays.
            var bumps = DataMatrix.CreateEmptyFromSizeAndBoundingBox(BoundingBox.CreateFromPositionsAndCheck(new LatLon(60, 0), new LatLon(31, 39)),
                new Size2D(40, 30), DataTypeAlternatives.GlobalWaveHeight, Run);
            // The 40×30 grid spans lon 0..39 and lat 60..31, so cells are 1°; the constant lambda
            // clears every cell to 0.
            bumps.ModifyValues(v => 0);
            bumps.SetValue(new Point2D(10, 10), 5);
            bumps.SetValue(new Point2D(14, 10), 5);
            bumps.SetValue(new Point2D(30, 20), 4);
            // A 4 eight cells from a 5 is within the default radius of 10.
            bumps.SetValue(new Point2D(22, 10), 4);
            // Peaks at columns 10 and 14 merge at their midpoint 12, the 4 at column 22 joins
            // them, and the 4 at (30,20) stays alone, giving 2 results.
            var found = DataMatrixLocalExtremumFinder.Find(bumps).OrderBy(e => e.Pt.X).ToList();
            Assert.Equal(2, found.Count);
            Assert.Equal(new Point2DF(12, 10), found[0].Pt);
            Assert.Equal(new Point2DF(30, 20), found[1].Pt);

            // The test only requires the lone peak to be among the cells FindExtremums returns.
            var peaks = DataMatrixExtremumFinder.FindExtremums(bumps, 3);
            Assert.Contains(new Point2D(30, 20), peaks);

            // Four 5s in a row, four cells apart, end as one group over all of them.
            bumps.ModifyValues(v => 0);
            // 5s at columns 10, 14, 18 and 22; their mean column is 16, where the single group
            // lands.
            for (int x = 10; x <= 22; x += 4)
                bumps.SetValue(new Point2D(x, 10), 5);
            Assert.Equal(new Point2DF(16, 10), Assert.Single(DataMatrixLocalExtremumFinder.Find(bumps)).Pt);
        }

        [Fact]
        public void C3_KmlFromGrid()
        {
            // A unique temp name, removed in the finally block whether or not the asserts pass.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".kml");
            try
            {
                new KmlFromMatrixFactory().BuildKml(Ramp(3, 2), file, new float[] { 0, 1.5f, 0, 0, 0, 2f }, false);
                string kml = File.ReadAllText(file);
                XNamespace ns = "http://www.opengis.net/kml/2.2";
                var coords = XDocument.Parse(kml).Descendants(ns + "coordinates").Select(c => c.Value).ToList();
                // Coordinates are written lon,lat,alt; the two entries sit at lon 1, lat 50 and
                // lon 2, lat 49.
                Assert.Equal(new[] { "1,50,0", "2,49,0" }, coords);

                var builder = new kmlBuilder();
                // The ampersand has to be escaped for XDocument to parse the file and read back
                // unescaped; longitude 358.57 is written as 358.57 - 360.
                builder.Add(new kmlItem { Name = "Hossegor & Seignosse", Latitude = 43.66, Longitude = 358.57, Color = Color.Red });
                builder.WriteToFile(file);
                kml = File.ReadAllText(file);
                Assert.Equal("Hossegor & Seignosse", XDocument.Parse(kml).Descendants(ns + "name").Single().Value);
                // The long decimal is the exact double result of that subtraction, so this text
                // check depends on it.
                Assert.Contains("<coordinates>-1.4300000000000068,43.66,0</coordinates>", kml);
                // KML colours are aabbggrr.
                Assert.Contains("<color>FF0000FF</color>", kml);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Builds an eye at (x, y) with the given value, an empty rectangle and a date of Run plus
        /// 3·step hours.
        /// </summary>
        static SwellEye Eye(float x, float y, float value, int step)
        {
            return new SwellEye(new Point2DF(x, y), value, Rectangle2DF.Empty, 0, Run.AddHours(3 * step));
        }

        [Fact]
        public void C4_SwellTracking()
        {
            var old = new SwellTracking();
            for (int i = 0; i < 3; i++)
            {
                // The first eye moves one column east per step; a second eye at (40,40) appears
                // from step 1.
                var eyes = new List<SwellEye> { Eye(10 + i, 10, 5, i) };
                if (i > 0) eyes.Add(Eye(40, 40, 3, i));
                old.Add(new EcheanceSwellEyes(eyes, Run.AddHours(3 * i)));
            }
            old.Correlate();
            var steps = old.GetAllEcheances();
            // The moving eye keeps one id across all steps, while the eye that appears later gets
            // a different one.
            Assert.Equal(steps[0].SwellEyeList[0].Id, steps[2].SwellEyeList[0].Id);
            Assert.Equal(8, steps[2].SwellEyeList[0].Age);
            Assert.NotEqual(steps[2].SwellEyeList[0].Id, steps[2].SwellEyeList[1].Id);
            Assert.Equal(1, steps[1].SwellEyeList[1].LifeTime);
            Assert.EndsWith("(40,40 | 3)    ", steps[2].ToString());

            // A swell followed for 12 steps is one lineage; one seen 3 times is dropped.
            var tracking = new SwellTracking2000();
            // Eye one moves one column per step for 12 steps; eye two sits at (40,40) for steps
            // 0..2 only and no track is kept for it.
            for (int i = 0; i < 12; i++)
            {
                var eyes = new List<SwellEye> { Eye(10 + i, 10, 5, i) };
                if (i < 3) eyes.Add(Eye(40, 40, 5, i));
                tracking.Add(new EcheanceSwellEyes(eyes, Run.AddHours(3 * i)));
            }
            tracking.ComputeAllSwellTracks2();
            var track = Assert.Single(tracking.SwellTracks);
            // The single track begins at the first eye's position, x = 10.
            Assert.Equal(10f, track.SwellEyes[0].Pt.X);
            Assert.Equal(12 + 8, track.LifeTime);

            var collection = new Track3000Collection(new AffineProjection(45, -5, -0.25, 0.25), 7);
            var t = new Track3000(Eye(10.5f, 20.25f, 3.2f, 0));
            // A null entry between the two eyes; after the round-trip only the two real points
            // remain.
            t.AddPoint(null);
            t.AddPoint(Eye(12.5f, 21.75f, 3.5f, 2));
            collection.AddTrack(t);
            var text = new MemoryStream();
            // ToArray copies the written bytes, so reading starts at position 0 of a new stream.
            collection.Serialize(text);
            var back = Track3000Collection.FromStream(new MemoryStream(text.ToArray()));
            Assert.Equal(7, back.DataModelFID);
            Assert.True(back.Projection.IsSame(collection.Projection));
            var points = Assert.Single(back.AllTracks).Points;
            Assert.Equal(new[] { new Point2DF(10.5f, 20.25f), new Point2DF(12.5f, 21.75f) }, points.Select(p => p.Pt));
            Assert.Equal(3.5f, points[1].Value);
            Assert.Equal(Run.AddHours(6), points[1].Date);
            // Run+3h lies between the two points' dates, Run and Run+6h, so the track is returned
            // for it.
            Assert.Single(back.GetTracks(Run.AddHours(3)));

            // A track of one point covers its own date.
            var lone = new Track3000Collection(collection.Projection, 7);
            // A one-point track starts and ends on the same date, which GetTracks(Run) must still
            // match.
            lone.AddTrack(new Track3000(Eye(30, 30, 2, 0)));
            Assert.Single(lone.GetTracks(Run));
        }

        [Fact]
        public void C5_TimeZonesAndDates()
        {
            Assert.Equal("Europe/Paris", IanaAndTimeZones.Get("Romance Standard Time").Id);
            // Windows names and IANA names both resolve; Hawaiian and Pacific/Honolulu agree on
            // -10 h.
            Assert.Equal(TimeSpan.FromHours(-10), IanaAndTimeZones.Get("Hawaiian Standard Time").BaseUtcOffset);
            Assert.Equal(TimeSpan.FromHours(-3), IanaAndTimeZones.Get("Argentina Standard Time").BaseUtcOffset);
            Assert.Equal(TimeSpan.FromHours(-10), IanaAndTimeZones.Get("Pacific/Honolulu").BaseUtcOffset);
            Assert.Equal("Australia/Darwin", IanaAndTimeZones.Get("AUS Central Standard Time").Id);

            // Paris is UTC+2 here: 10:40 UTC is 12:40 local, and local midnight is 22:00 UTC on
            // the previous day.
            var d = SuperDate.FromUtcDate(SuperTimeZone.Paris, new DateTime(2024, 7, 14, 10, 40, 0, DateTimeKind.Utc));
            Assert.Equal(12, d.LocalDate.Hour);
            Assert.Equal(new DateTime(2024, 7, 13, 22, 0, 0), d.LocalMidnight.UtcDate);
            Assert.Equal(new DateTime(2024, 7, 14, 9, 40, 0), d.Make3HoursModulo().UtcDate);
            // French day and month names; the day is a Sunday, the month number 7.
            Assert.Equal("Dimanche", SuperDate.FormatteJour(d.LocalDate.DayOfWeek));
            Assert.Equal("Juillet", SuperDate.FormatteMois(7));
            // The epoch round-trip and the local-to-UTC conversion must both give back the same
            // instant.
            Assert.Equal(d.UtcDate, SuperDate.EpochToDateTime(d.ToEpoch()));
            Assert.Equal(d, SuperDate.FromLocalDate(SuperTimeZone.Paris, new DateTime(2024, 7, 14, 12, 40, 0)));

            var p = ProductionDate.CreateFromLocalDate(new DateTime(2015, 5, 10, 17, 30, 0, DateTimeKind.Utc));
            Assert.Equal("2015051012", p.GfsDateString);
            Assert.Equal("20150510.t06z", p.Previous.GribDateString);

            // Ten digits are year, month, day and hour; the 17-digit form adds minutes, seconds
            // and milliseconds.
            Assert.Equal("2024071410", DateTimeFormatter.Formatte10Digits(d.UtcDate));
            Assert.Equal(new DateTime(2024, 7, 14, 10, 0, 0), DateTimeFormatter.DateTimeFromDigits("2024071410"));
            Assert.Equal(new DateTime(2024, 7, 14, 10, 40, 5, 7), DateTimeFormatter.Parse("20240714104005007"));
        }

        [Fact]
        public void C6_CommandLineAndOptionSets()
        {
            // Arguments are key=value pairs or bare keys; the leading -- is dropped from the key.
            var cl = new CommandLineHandler(new[] { "--Mode=fast", "n=12", "box=-2.5,43.25", "dry" });
            // Keys match regardless of case, and values come back upper-cased.
            Assert.Equal("FAST", cl.GetValue("mode"));
            Assert.True(cl.GetAsInt("N", out int n) && n == 12);
            Assert.Equal(new List<double> { -2.5, 43.25 }, cl.GetAsDoubles("box"));
            Assert.True(cl.ContainsKey("Dry"));
            Assert.Null(cl.GetValue("missing"));

            // '-' separates options and '!' marks one as off; Has ignores case.
            var options = OptionSet.FromString("swell-!wind");
            Assert.True(options.Has("Swell"));
            Assert.False(options.Has("wind"));
            // Merge turns wind on and adds tide; ToString upper-cases the names and joins them
            // with '-'.
            options.Merge(OptionSet.FromString("wind-tide"));
            Assert.Equal("SWELL-WIND-TIDE", options.ToString());
            // Re-parsing with TIDE negated makes GetAsBool return false.
            Assert.Equal(false, OptionSet.FromString(options.ToString().Replace("TIDE", "!TIDE")).GetAsBool("TIDE"));
        }

        [Fact]
        public void C7_Units()
        {
            // Invariant culture fixes the decimal point in the formatted strings below.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal(225, Angle.FromText("SW").Degree360, 6);
            // -130° is 230°, which rounds to SW (225°); 355° rounds to N.
            Assert.Equal("SW", Angle.FromDeg(-130).ToText(true, false, false));
            Assert.Equal("N", Angle.FromDeg(355).ToText(true));
            // Interpolating 350° and 10° crosses north and gives 0, not 180; 190° is normalized
            // into -180..180 as -170; the gap from 350° to 10° is taken the short way, 20°.
            Assert.Equal(0, Angle.Interpolate(Angle.FromDeg(350), Angle.FromDeg(10), 0.5).Degree, 6);
            Assert.Equal(-170, Angle.FromDeg(190).Degree, 6);
            Assert.Equal(20, Angle.FromDeg(350).GetDistance(Angle.FromDeg(10)).Degree, 6);

            // 10 km/h for 90 min is 15 km; one degree of latitude is 60 nautical miles, 60 × 1852
            // = 111120 m.
            Assert.Equal(1852, Distance.FromNauticalMile(1).DistanceMeter);
            Assert.Equal(15000, Distance.FromSpeed(Speed.FromKilometerHour(10), TimeSpan.FromMinutes(90)).DistanceMeter, 6);
            Assert.Equal(111120, Distance.From2PositionsMinable(new LatLon(43, -1), new LatLon(44, -1)).DistanceMeter, 3);
            // 10 kn × 1.852 = 18.52 km/h, and 10 m/s × 3.6 = 36 km/h.
            Assert.Equal(18.52, Speed.FromKnot(10).SpeedKmH, 6);
            Assert.Equal(36, Speed.FromMeterSecond(10).SpeedKmH, 4);
            Assert.Equal("36.0km/h", Speed.FromMeterSecond(10).FormatteForHuman());
            Assert.Equal(10, WindSpeed.FromKmh(36).MeterPerSecond, 4);
            // 5 m/s falls within Beaufort force 3.
            Assert.Equal(3, WindSpeed.FromMeterPerSecond(5).Beaufort);
            // 300 - 273.15 = 26.85 °C, shown to one decimal as 26.9.
            Assert.Equal(26.85f, Temperature.FromKelvin(300).Celcius, 3);
            Assert.Equal("26.9°C", Temperature.FromKelvin(300).FormatteForHuman());
            Assert.Equal("-", Temperature.Empty.FormatteForHuman());
        }

        /// <summary>
        /// One member of each unit type, plus one member dropped by the attribute and one dropped
        /// by the exclusion list passed to Serialize.
        /// </summary>
        public class Spot
        {
            public string Name { get; set; }
            public LatLon Position { get; set; }
            public Angle Orientation { get; set; }
            public Speed Current { get; set; }
            public WindSpeed Wind { get; set; }
            public Distance Range { get; set; }
            public Temperature Water { get; set; }
            public string Secret { get; set; }
            [MelnerioJSonIgnore]
            public int Hidden { get; set; }
        }

        [Fact]
        public void C8_JsonWithLatLonAndUnits()
        {
            var spot = new Spot
            {
                Name = "Labenne", Position = LatLon.LabenneOcean, Orientation = Angle.FromDeg(280), Current = Speed.FromKnot(2),
                Wind = WindSpeed.FromMeterPerSecond(7.5f), Range = Distance.FromKilometer(3), Water = Temperature.FromCelcius(18.5f),
                Secret = "s", Hidden = 3,
            };
            // Each pair names a type and a member to leave out, here Spot.Secret.
            string json = ObviriaJSonSerializer.Serialize(spot, new List<(string, string)> { ("Spot", "Secret") });
            Assert.NotNull(json);
            // Units are written through their stored values (radians, km/h, metres, m/s, °C),
            // while computed properties such as Degree and IsEmpty are left out.
            foreach (string member in new[] { "Latitude", "AngleRad", "SpeedKmH", "MeterPerSecond", "DistanceMeter", "Celcius" })
                Assert.Contains("\"" + member + "\"", json);
            foreach (string member in new[] { "Normalized", "Degree", "IsEmpty", "Secret", "Hidden" })
                Assert.DoesNotContain("\"" + member, json);

            var back = ObviriaJSonSerializer.Deserialize<Spot>(json);
            Assert.Equal(spot.Position, back.Position);
            // 280° comes back normalized as -80°.
            Assert.Equal(-80, back.Orientation.Degree, 6);
            Assert.Equal(spot.Current.SpeedKmH, back.Current.SpeedKmH);
            Assert.Equal(7.5f, back.Wind.MeterPerSecond);
            Assert.Equal(3000, back.Range.DistanceMeter);
            Assert.Equal(18.5f, back.Water.Celcius);

            Assert.Equal(LatLon.LaTorcheEnBretonie, ObviriaJSonSerializer.Deserialize<LatLon>(ObviriaJSonSerializer.Serialize(LatLon.LaTorcheEnBretonie)));
            Assert.Equal(new LatLon(44.5, 0), ObviriaJSonSerializer.Deserialize<LatLon>(ObviriaJSonSerializer.Serialize(new LatLon(44.5, 0))));
        }

        [Fact]
        public void C9_TilesAndProjections()
        {
            // Level 9 around lat 43.45, lon -1.55 is tile (253,187), as the MapBox key shows; its
            // level-8 parent lists it among its sons.
            var key = VirtualEarthTileKey.FromPosition(new LatLon(43.45, -1.55), 9);
            Assert.Equal(VirtualEarthTileKey.PaysBasque9, key);
            Assert.Equal(VirtualEarthTileKey.PaysBasque8, key.Parent);
            Assert.Equal(key, VirtualEarthTileKey.FromQuadKey(key.VirtualEarthKeyString));
            // Each quadkey digit is the x bit plus 2 × the y bit, highest bit first: x = 3 = 011
            // and y = 5 = 101 give 2, 1, 3.
            Assert.Equal("213", new VirtualEarthTileKey(3, 5, 3).VirtualEarthKeyString);
            Assert.Equal("/9/253/187.pbf", key.MapBoxKey);
            // The left edge of column 253 of 512 is 253/512 × 360 - 180 = -2.109375.
            Assert.Equal(-2.109375, key.PositionTL.Longitude, 9);
            Assert.Contains(key, key.Parent.Sons);

            // X counts from longitude 0, Y from the top of the map.
            VirtualEarthTileSystem.LatLongToPixelXY(0, 90, 3, out float px, out float py);
            // At level 3 the map is 256 × 8 = 2048 px wide; lon 90 is a quarter turn from lon 0,
            // giving x = 512, and lat 0 is mid-height, giving y = 1024.
            Assert.Equal((512f, 1024f), (px, py));
            // A negative x and a fractional level must survive the trip from pixel to position and
            // back.
            VirtualEarthTileSystem.PixelXYToLatLong(-300, 200, 2.5, out double lat, out double lon);
            VirtualEarthTileSystem.LatLongToPixelXY(lat, lon, 2.5, out px, out py);
            Assert.Equal(-300f, px, 2);
            Assert.Equal(200f, py, 2);
            // Metres per pixel at the equator at level 0: Earth's equatorial circumference divided
            // by 256 px.
            Assert.Equal(156543.03, VirtualEarthTileSystem.GroundResolution(0, 0), 2);
            // A heading and a ground distance (the map's spot arrows): at 60° a degree of longitude
            // is half as long as one of latitude.
            var sixty = new LatLon(60, 0);
            // 111120 m north is one degree of latitude; 55560 m east at 60° is one degree of
            // longitude, since cos 60° = 0.5.
            Assert.Equal(61, sixty.EstimatePosition(0, 111120).Latitude, 6);
            Assert.Equal(1, sixty.EstimatePosition(90, 55560).Longitude, 6);

            // A 512 px tile maps its top-left corner to x = 0 and its bottom-right corner to y =
            // 512; a 256 px tile gives half the x.
            var tile = new VirtualEarthTile(key, 512);
            Assert.Equal(0f, tile.PosToPointF(key.PositionTL).X, 2);
            Assert.Equal(512f, tile.PosToPointF(key.PositionBR).Y, 2);
            Assert.Equal(key.PositionBR.Latitude, tile.PointToPos(new Point2DF(512, 512)).Latitude, 6);
            Assert.Equal(tile.PosToPointF(LatLon.LabenneOcean).X / 2, new VirtualEarthTile(key, 256).PosToPointF(LatLon.LabenneOcean).X, 3);

            // 11 columns over 10° of longitude are 1° apart and 21 rows over 10° of latitude are
            // 0.5° apart, so (45,-5) is column 5, row (50-45)/0.5 = 10.
            var grid = new GeoGrid(BoundingBox.CreateFromPositionsAndCheck(new LatLon(50, -10), new LatLon(40, 0)), new Size2D(11, 21));
            Assert.Equal(new Point2D(5, 10), grid.PosToPoint(new LatLon(45, -5)));
            var proj = AffineProjection.FromGeoGrid(grid);
            // The projection must survive its text form.
            Assert.True(AffineProjection.FromString(proj.ToString()).IsSame(proj));
            // InvertY(21) flips the rows, so point (0,0) becomes the bottom edge at lat 40.
            Assert.Equal(40, proj.InvertY(21).PointToPos(new Point2D(0, 0)).Latitude, 9);
            // (48,-7.5) gives x = -7.5 + 10 = 2.5 and y = (50-48)/0.5 = 4.
            Assert.Equal(new Point2DF(2.5f, 4f), proj.PosToPointF(new LatLon(48, -7.5)));
        }

        [Fact]
        public void C10_Logger()
        {
            // A unique temp directory, deleted together with its log files in finally.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string heard = null;
            Action<string> listener = s => heard = s;
            // Logged is static, so the listener is removed in finally to keep later tests from
            // writing into this closure.
            Logger.Logged += listener;
            try
            {
                Logger.LogFileName = Path.Combine(dir, Logger.GetFileName("ObviRiaLog"));
                Logger.Info("swell {0} m", 3);
                Assert.Contains("swell 3 m", File.ReadAllText(Logger.LogFileName));
                var items = Logger.Items;
                Assert.Equal("swell 3 m", items[0].Text);
                Assert.Contains("swell 3 m", heard);
                // Items is a snapshot: a later entry does not shift it.
                Logger.Info("tide");
                Assert.Equal("swell 3 m", items[0].Text);

                // CleanOld(dir, 30) must delete this old-named file while keeping the current log.
                string old = Path.Combine(dir, "20200101-0000-ObviRiaLog.txt");
                File.WriteAllText(old, "old");
                Logger.CleanOld(dir, 30);
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(Logger.LogFileName));
            }
            finally
            {
                // The static logger state is reset so later tests start without this listener or
                // log file.
                Logger.Logged -= listener;
                Logger.LogFileName = null;
                Directory.Delete(dir, true);
            }
        }
    }
}
