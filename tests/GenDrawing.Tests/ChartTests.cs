/*
 * Checks the chart code by rendering into GenGraphics surfaces and reading pixels back.
 * OrthoGraphicsCanvas is given an absolute or relative value range and a date series with a line
 * colour and a fill colour, then it is rendered and snapshotted. Grapher and its projections are
 * checked by drawing data shapes and converting data points to screen points. Each test builds its
 * own surface, so the tests share no drawing state. The pixel helper Count comes from
 * DrawingTests.
 */
using System;
using System.Threading.Tasks;
using GenDrawing;
using Obviria.Core;
using Obviria.Grapher2D;
using Xunit;
using static GenDrawing.Tests.DrawingTests;

namespace GenDrawing.Tests
{
    // D4: the date/value chart and the X/Y grapher.
    public class ChartTests
    {
        /// <summary>
        /// The 48 hours from the first date to the last map onto the chart width. Over 300 px that
        /// is 6.25 px an hour, which puts noon of the first day at x 75.
        /// </summary>
        static readonly DateTime[] Days = { new DateTime(2020, 1, 1), new DateTime(2020, 1, 2), new DateTime(2020, 1, 3) };

        [Fact]
        public void TimeSeriesChartFillsUnderTheSeriesAndLabelsTheDays()
        {
            using var g = new GenGraphics(new Size2D(300, 100), true);
            g.Clear(GenColor.Black);
            var chart = new OrthoGraphicsCanvas(g, new Size2D(300, 100));
            // A range of 0..10 over 100 px puts the value 5 at y 50, so the probes at y 30 and y
            // 70 fall on either side of the series.
            chart.InitializeAbsoluteGraph(0, 10);
            chart.SetData(0, Days, new double[] { 5, 5, 5 }, GenColor.White, GenColor.Red);
            chart.Render();
            using var bmp = g.SnapShot();

            // The red fill lies below the series and the black background stays above it. The
            // white line at y 50 is only checked loosely, through a bright green channel.
            Assert.Equal(GenColor.Red, bmp.GetPixel(150, 70));
            Assert.Equal(GenColor.Black, bmp.GetPixel(150, 30));
            Assert.True(bmp.GetPixel(150, 50).G > 150);
            // "Mer" (1 January 2020) is centred at noon, x 75, just above the bottom.
            Assert.True(Count(bmp, new Rectangle2D(60, 80, 30, 16), c => c.G > 60) > 5);
            // No text appears between the first label and the second one, which would be centred
            // at x 225.
            Assert.Equal(0, Count(bmp, new Rectangle2D(110, 80, 30, 16), c => c.G > 60));
        }

        [Fact]
        public async Task BuoyChartTallerThanWideReturns()
        {
            // As PageBuoy draws: 0..12 m over 400 px gives a 0.5 m scale step.
            using var g = new GenGraphics(new Size2D(300, 400), true);
            g.Clear(GenColor.White);
            // ModeBuoy gives the buoy page's scale. This test has no pixel checks: Render only has
            // to return.
            var chart = new OrthoGraphicsCanvas(g, new Size2D(300, 400)) { ModeBuoy = true };
            chart.InitializeAbsoluteGraph(0, 12);
            chart.SetData(0, Days, new double[] { 1, 2, 1 }, GenColor.Blue, GenColor.White);
            // Render runs on a pool thread so that WaitAsync can fail the test after 30 s instead
            // of hanging the run.
            await Task.Run(() => chart.Render()).WaitAsync(TimeSpan.FromSeconds(30));
        }

        [Fact]
        public void RelativeChartCentresTheRangeOnTheSeriesMean()
        {
            using var g = new GenGraphics(new Size2D(300, 100), true);
            g.Clear(GenColor.Black);
            var chart = new OrthoGraphicsCanvas(g, new Size2D(300, 100));
            // The 8-unit range is centred on the mean of the data, (10 + 12 + 14) / 3 = 12, which
            // gives 8..16.
            chart.InitializeRelativeGraph(8);
            // GenColor.Empty as the line colour leaves only the red fill, so a pixel just under y
            // 50 is exactly red.
            chart.SetData(0, Days, new double[] { 10, 12, 14 }, GenColor.Empty, GenColor.Red);
            chart.Render();
            using var bmp = g.SnapShot();

            // 8..16 over 100 px: 12 is at y 50 in the middle.
            Assert.Equal(GenColor.Red, bmp.GetPixel(150, 53));
            Assert.Equal(GenColor.Black, bmp.GetPixel(150, 47));
        }

        [Fact]
        public void GrapherDrawsDataThroughItsProjection()
        {
            using var g = new GenGraphics(new Size2D(100, 100), true);
            var grapher = new Grapher(g, new ProjectionClassic(new Rectangle2D(0, 0, 100, 100), 10));
            grapher.Clear(GenColor.White);
            // The expected pixels follow from the mapping in the comment below: screen (60, 80) is
            // data (1, -3) and screen (60, 20) is data (1, 3).
            grapher.FillBar(new[] { new BasicGraphPoint(-2, 1), new BasicGraphPoint(2, 3) }, GenColor.Blue);
            grapher.DrawBaseline();
            grapher.DrawPoint(new BasicGraphPoint(1, -2), Grapher.PointRenderingType.SquareFilled, 6, GenColor.Red);
            using var bmp = g.SnapShot();

            // Data (x, y) is at screen (50 + 10x, 50 - 10y); the axes (half a pixel each side of
            // x 50 and y 50) cross at (50, 50).
            Assert.Equal(GenColor.Blue, bmp.GetPixel(60, 80));
            Assert.Equal(GenColor.White, bmp.GetPixel(60, 20));
            // Each axis is probed away from the crossing: (50, 20) lies on the vertical axis and
            // (80, 50) on the horizontal one.
            Assert.True(bmp.GetPixel(50, 20).R < 160 && bmp.GetPixel(80, 50).R < 160);
            // Data (1, -2) maps to screen (60, 70), the centre of the 6 px filled square.
            Assert.Equal(GenColor.Red, bmp.GetPixel(60, 70));
        }

        [Fact]
        public void AdaptativeProjectionFitsTheDataBounds()
        {
            // The data spans 20 × 10 into 200 × 100, which is 10 px a unit both ways, and 95 % of
            // that is 9.5. The centre (10, 5) maps to (100, 50), so (20, 10) maps to x 100 + 10 ×
            // 9.5 = 195 and y 50 − 5 × 9.5 = 2.5.
            var projection = new ProjectionAdaptative(new Rectangle2D(0, 0, 200, 100)) { DataBounds = new BoundingRectangle(0, 10, 20, 0) };
            // 95 % of the tighter axis: 9.5 px a unit both ways, centred.
            var corner = projection.ToScreen(new Point2DF(20, 10));
            Assert.Equal(195f, corner.X, 3);
            Assert.Equal(2.5f, corner.Y, 3);
            // Without OrthoNormed each axis gets its own scale. For 10 × 10 bounds, x is 200 / 10
            // × 0.95 = 19 px and y is 9.5 px. Data (10, 0) then maps to x 100 + 5 × 19 = 195 and y
            // 50 + 5 × 9.5 = 97.5.
            projection.OrthoNormed = false;
            projection.DataBounds = new BoundingRectangle(0, 10, 10, 0);
            corner = projection.ToScreen(new Point2DF(10, 0));
            Assert.Equal(195f, corner.X, 3);
            Assert.Equal(97.5f, corner.Y, 3);
        }
    }
}
