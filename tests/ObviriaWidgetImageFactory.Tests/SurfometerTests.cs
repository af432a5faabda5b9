/*
 * Draws surfometer days, legends and factory bitmaps, then checks them by counting pixels that
 * match colour tests inside fixed rectangles instead of comparing whole images. Every test draws
 * from the shared static `Data`: seven dummy days whose temperatures are rewritten by day and
 * hour, next to `Today` and the `Ocean` reference colour. `AssertDayDrew` bundles the per-layer
 * checks and scales its bands by the image height, so strips, factory images and super-image
 * columns all pass through it. `Count` and `Near` are internal static so that other test classes
 * in the assembly can import them.
 */
using System;
using System.IO;
using GenDrawing;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.WidgetImageFactory;
using Xunit;

// The layers share static caches (wind arrow path, ocean shader, bitmaps): draw one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObviriaWidgetImageFactory.Tests
{
    // W1 and W2: the surfometer day, its legend, and the bitmaps made from them.
    public class SurfometerTests
    {
        static readonly SuperDate Today = SuperDate.FromUtcDate(SuperTimeZone.Paris, DateTime.UtcNow.Date);
        /// <summary>
        /// Static initialisers run in textual order, so `Today` is already set when this line calls
        /// `DaysOfVaryingTemperature`, which reads it.
        /// </summary>
        static readonly SurfSpotData Data = DaysOfVaryingTemperature(SurfSpotData.Create7DummyDays(Today.LocalDate));
        /// <summary>
        /// The top-left pixel of ocean.png serves as the reference for the swell fill that the
        /// swell-area checks look for.
        /// </summary>
        static readonly GenColor Ocean = ResourceBitmaps.Get("ocean.png").GetPixel(0, 0);

        /// <summary>Local days of 4/8, 15/19 and 28/32 °C in turn: the low on even hours, so at midnight.</summary>
        static SurfSpotData DaysOfVaryingTemperature(SurfSpotData data)
        {
            // Rewrites the temperatures in place and hands back the same object.
            foreach (var w in data.GetWeather(1).Items)
            {
                var local = SuperDate.FromUtcDate(SuperTimeZone.Paris, w.Date).LocalDate;
                // Day offset 0 gives 4 at even hours and 8 at odd hours; offset 1 gives 15/19;
                // offset 2 gives 28/32; offset 3 wraps back to 4. Items must fall on or after
                // Today's local date, because an earlier day gives a negative remainder and the
                // array index throws.
                w.Temperature = new[] { 4, 15, 28 }[(local.Date - Today.LocalDate.Date).Days % 3] + 4 * (local.Hour % 2);
            }
            return data;
        }

        /// <summary>
        /// Scans rows Top up to Bottom and columns Left up to Right, with Bottom and Right
        /// excluded, calling `match` once per pixel.
        /// </summary>
        internal static int Count(GenBitmap bmp, Rectangle2D r, Func<GenColor, bool> match)
        {
            int n = 0;
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                    if (match(bmp.GetPixel(x, y))) n++;
            return n;
        }

        /// <summary>
        /// Compares only R, G and B, so alpha plays no part; each channel may differ by up to
        /// `tolerance`, inclusive.
        /// </summary>
        internal static bool Near(GenColor c, GenColor e, int tolerance = 6) =>
            Math.Abs(c.R - e.R) <= tolerance && Math.Abs(c.G - e.G) <= tolerance && Math.Abs(c.B - e.B) <= tolerance;

        static bool Yellow(GenColor c) => c.R > 200 && c.G > 180 && c.B < 140;          // wind arrows
        static bool Sky(GenColor c) => c.B > c.R + 80 && c.G < c.R + 40;                 // default sky gradient
        static bool Dark(GenColor c) => c.R < 90 && c.G < 90 && c.B < 90;                // text

        /// <summary>The layers of one day drawn at (x, 0), w x h pixels, header = date+stars band height in pixels.</summary>
        static void AssertDayDrew(GenBitmap bmp, int x, int w, int h, int header)
        {
            // Scale from a 300-pixel-high reference: h = 600 gives s = 2, so the wind band is 60
            // px.
            float s = h / 300f;
            int wind = (int)(30 * s);
            // For a 226 x 600 day, this needs more than 226 * 60 / 20 = 678 yellow pixels in the
            // band.
            Assert.True(Count(bmp, new Rectangle2D(x, header, w, wind), Yellow) > w * wind / 20, "wind arrows");
            // Looks at the right half, 10 px below the wind band; at 226 x 600 the box is 113 x
            // 120 and needs more than 6780 sky pixels, so over half of it.
            Assert.True(Count(bmp, new Rectangle2D(x + w / 2, header + wind + 10, w / 2, (int)(60 * s)), Sky) > w * 60 * s / 4, "sky");
            Assert.True(Count(bmp, new Rectangle2D(x, h / 2, w, h / 2), c => Near(c, Ocean)) > w * 5 * s, "swell area");
            // Blue within 40 on each channel anywhere below the header; more than one pixel per
            // column on average.
            Assert.True(Count(bmp, new Rectangle2D(x, header, w, h - header), c => Near(c, GenColor.Blue, 40)) > w, "swell curve");
            // The bottom 10 * s rows must hold more than 15 dark pixels.
            Assert.True(Count(bmp, new Rectangle2D(x, h - (int)(10 * s), w, (int)(10 * s)), Dark) > 15, "hour labels");
        }

        [Fact]
        public void W1_DayDrawsItsLayersAndTheLegendItsCaptions()
        {
            using (var g = new GenGraphics(new Size2D(226, 600), true))
            {
                new SurfImageMaker(Data, new Rectangle2D(0, 0, 226, 600), Today, new HourMinMax(7, 22), SurfometerOptions.Default(), 1, 0).Draw(g);
                using var bmp = g.SnapShot();
                AssertDayDrew(bmp, 0, 226, 600, 0);
                // The two temperature discs under the wind bar, left: 8° (not tomorrow's midnight 15°) over 4°.
                Assert.True(Count(bmp, new Rectangle2D(5, 82, 50, 46), c => c.G > c.R + 40 && c.B > 150) > 600, "high temperature");
                Assert.True(Count(bmp, new Rectangle2D(5, 130, 50, 42), c => c.G > c.R + 40 && c.B > 150) > 600, "low temperature");
            }

            // The swell's last sample (22:30) lies past the right edge: the curve still reaches the edge.
            var swell = new Swell(3, Swell.SwellType.Filtered, 2);
            // One sample per hour from 7 to 22, each at half past in Paris local time and
            // converted to UTC, so the last one (22:30) falls after the drawn range ends.
            for (int h = 7; h <= 22; h++)
                swell.Add(new SwellItem(1, 45, 10, 0.95f, 1, 45, 10, 0.5f, DateTime.UtcNow,
                    SuperDate.FromLocalDate(SuperTimeZone.Paris, Today.LocalDate.Date.AddHours(h + 0.5)).UtcDate, 3));
            using (var g = new GenGraphics(new Size2D(226, 600), true))
            {
                // Same spot and weather as `Data`, with only this swell list.
                var data = new SurfSpotData(Data.SurfSpot, Data.MultiWeatherFlow, new SwellList { swell });
                new SurfImageMaker(data, new Rectangle2D(0, 0, 226, 600), Today, new HourMinMax(7, 22), SurfometerOptions.Default(), 1, 0).Draw(g);
                using var bmp = g.SnapShot();
                // Only the four rightmost columns are checked, from y = 30 down.
                Assert.True(Count(bmp, new Rectangle2D(222, 30, 4, 570), c => Near(c, GenColor.Blue, 40)) > 3, "swell curve to the edge");
            }

            // A forecast with no weather model at all still draws its swell.
            using (var g = new GenGraphics(new Size2D(226, 600), true))
            {
                // An empty weather flow, so no model supplies any weather items.
                var data = new SurfSpotData(Data.SurfSpot, new MultiWeatherItemFlow(), new SwellList { swell });
                new SurfImageMaker(data, new Rectangle2D(0, 0, 226, 600), Today, new HourMinMax(7, 22), SurfometerOptions.Default(), 1, 0).Draw(g);
                using var bmp = g.SnapShot();
                Assert.True(Count(bmp, new Rectangle2D(0, 30, 226, 570), c => Near(c, GenColor.Blue, 40)) > 226, "swell curve without weather");
            }

            // The legend: "Vent" over the wind bar and the height discs, but only when the strip is wide enough.
            foreach (int width in new[] { 100, 50 })
            {
                using var g = new GenGraphics(new Size2D(width, 600), true);
                var maker = new SurfImageMaker(Data, new Rectangle2D(0, 0, width, 600), Today, new HourMinMax(12, 13), SurfometerOptions.Default(), 1, 0);
                maker.DrawLegend(g);
                using var bmp = g.SnapShot();
                // Comparing against `width == 100` checks both cases: the caption must appear at
                // 100 px and be absent at 50 px.
                Assert.Equal(width == 100, Count(bmp, new Rectangle2D(0, 0, width, 60), Dark) > 30);
                Assert.True(Count(bmp, new Rectangle2D(0, 200, width, 360), c => c.R < 120 && c.G < 120) > 40, "height labels");
            }
        }

        [Fact]
        public void W2_SurfometerSuperImageAndWarmUpBitmapsHoldEveryLayer()
        {
            var factory = new SurfometerFactory();
            var options = SurfometerOptions.Default();
            // With the date and stars band on, the day's layers start lower, which is why the
            // header passed below is 80.
            options.DisplayDateAndStarsInBitmap = true;
            string dir = Path.Combine(Path.GetTempPath(), "surfometer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Saved to PNG and read back, so the checks run on the encoded file rather than on
                // the in-memory bitmap.
                using (var day = factory.CreateSurfometer(Data, Today, false, options, 226, 600))
                    day.Save(Path.Combine(dir, "day.png"), GenImageFormat.Png);
                using (var day = GenBitmap.FromFile(Path.Combine(dir, "day.png")))
                {
                    AssertDayDrew(day, 0, 226, 600, 80);
                    Assert.True(Count(day, new Rectangle2D(0, 0, 226, 40), c => c.R < 160) > 100, "date");
                }

                // A thin legend (0.085 of the height) then three days from today, each with its date.
                using (var super = factory.CreateSuperImage(Data, 3, new Size2D(800, 400), SurfometerLegendType.Thin, true, SurfometerOptions.Default()))
                {
                    super.Save(Path.Combine(dir, "super.png"), GenImageFormat.Png);
                    // The thin legend is 0.085 * 400 = 34 px wide; the three days then share (800
                    // - 34) / 3 ≈ 255 px each, starting at 34, 289 and 544.
                    Assert.True(Count(super, new Rectangle2D(0, 200, 34, 200), c => c.R > 150 && c.B > 200) > 2000, "legend");
                    foreach (int x in new[] { 34, 289, 544 })
                    {
                        // Skipping one column at each day's left edge gives 254 checked columns,
                        // with a 54 px header for the 400 px height.
                        AssertDayDrew(super, x + 1, 254, 400, 54);
                        Assert.True(Count(super, new Rectangle2D(x + 1, 0, 254, 27), c => c.R < 160) > 100, "date");
                    }
                }

                string dummy = Path.Combine(dir, "dummy.png");
                SurfometerFactory.DrawDummySurfometerToPrealodEverything(dummy);
                using (var bmp = GenBitmap.FromFile(dummy))
                    AssertDayDrew(bmp, 0, 200, 600, 0);
            }
            finally
            {
                // Runs even when an assertion fails, so the temporary folder is always removed.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SurfometerNeedsDataAndAnExplicitSize()
        {
            var factory = new SurfometerFactory();
            // With no width and height given, no bitmap is made.
            Assert.Null(factory.CreateSurfometer(Data, Today, false, SurfometerOptions.Default()));
            // A null data set also gives null, even with an explicit size.
            Assert.Null(factory.CreateSurfometer(null, Today, false, SurfometerOptions.Default(), 226, 600));
        }

        [Fact]
        public void DesignerFlagSetUnderTheAppsNameReachesEveryLayer()
        {
            // 016 sets VINCENT_MARQUES_DESIGN; the layers read MeldeTiaDesign and BratavanMarquesDesign.
            var options = SurfometerOptions.Default();
            options.Set(SurfometerOptions.VINCENT_MARQUES_DESIGN, true);
            using var bmp = new SurfometerFactory().CreateSurfometer(Data, Today, false, options, 226, 600);
            // Light sky, a drawn sun disc, the swell filled with its own gradient instead of ocean.png.
            Assert.True(Near(bmp.GetPixel(113, 70), GenColor.FromArgb(45, 124, 196), 30));
            Assert.True(Count(bmp, new Rectangle2D(80, 80, 66, 66), c => Near(c, GenColor.FromArgb(255, 238, 153))) > 1000, "sun");
            // Rows 550 to 569 must contain no pixel close to the ocean.png colour.
            Assert.Equal(0, Count(bmp, new Rectangle2D(0, 550, 226, 20), c => Near(c, Ocean)));
            // The legend's backing is the lighter one of that design.
            using var legend = new SurfometerFactory().CreateSurfometer(Data, Today, true, options, 100, 600);
            using var plain = new SurfometerFactory().CreateSurfometer(Data, Today, true, SurfometerOptions.Default(), 100, 600);
            // At (90, 400) the legend's red channel must be more than 30 below that of the
            // default-options legend.
            Assert.True(legend.GetPixel(90, 400).R + 30 < plain.GetPixel(90, 400).R);
        }
    }
}
