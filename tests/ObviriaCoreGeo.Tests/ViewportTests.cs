/*
 * Tests LittleGeoView's mapping between geographic positions and canvas pixels on a 400 by 300
 * canvas. The cases are round trips about the centre, fitting a bounding box to the canvas, and a
 * box that crosses the 180° meridian. Each test builds its own view with View, so no view state
 * passes between tests. Near compares doubles with a tolerance because the projection's pixel
 * values are fractional. The assembly attribute below turns off parallel runs for every test in
 * the assembly, not only for this class.
 */
using System;
using Obviria.Core;
using Obviria.CoreGeo;
using Xunit;

// GlobalScale and the Gpu factory are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObviriaCoreGeo.Tests
{
    // G1: the Web-Mercator viewport of LittleGeoView.
    public class ViewportTests
    {
        /// <summary>
        /// The canvas centre of every view built here is pixel (200, 150), which the tests below
        /// rely on.
        /// </summary>
        static LittleGeoView View(LatLon center, double level) =>
            new LittleGeoView { CanvasSize = new Size2D(400, 300), Center = center, Level = level };

        /// <summary>
        /// The tolerance defaults to half a pixel. Callers pass 0.01 where a round trip should be
        /// near exact, and 0.1 for the document width.
        /// </summary>
        static void Near(double expected, double actual, double tolerance = 0.5) =>
            Assert.True(Math.Abs(expected - actual) <= tolerance, $"expected {expected}, got {actual}");

        [Fact]
        public void PositionsAndPixelsRoundTripAroundTheCentre()
        {
            var view = View(LatLon.LabenneOcean, 8.3);

            // The centre position must land on the canvas centre even at a fractional level such
            // as 8.3.
            var centre = view.PosToPixel(LatLon.LabenneOcean);
            Near(200, centre.X, 0.01);
            Near(150, centre.Y, 0.01);

            // Pixel (37, 260) is left of and below the centre, so the position found must be west
            // and south of Labenne.
            var pos = view.PixelToPos(new Point2DF(37, 260));
            var back = view.PosToPixel(pos);
            Near(37, back.X, 0.01);
            Near(260, back.Y, 0.01);
            // North is up, east is right.
            Assert.True(pos.Latitude < LatLon.LabenneOcean.Latitude && pos.Longitude < LatLon.LabenneOcean.Longitude);

            // The rectangle goes to a box and back again; the out value of PosToPixel is not
            // needed for a box that does not cross the date line.
            var box = view.PixelToPos(new Rectangle2DF(50, 40, 100, 80));
            var rect = view.PosToPixel(box, out _);
            Near(50, rect.X); Near(40, rect.Y); Near(100, rect.Width); Near(80, rect.Height);

            // The whole view box maps onto the canvas.
            var all = view.PosToPixel(view.BoundingBox, out _);
            Near(0, all.X); Near(400, all.Width); Near(300, all.Height);

            // PixelSize must match the ground resolution at the centre's latitude for the
            // fractional level.
            Near(VirtualEarthTileSystem.GroundResolution(LatLon.LabenneOcean.Latitude, 8.3), view.PixelSize, 0.01);
            // At level 8.3 the world is 256 × 2^8.3 ≈ 80,684 pixels wide.
            Near(256 * Math.Pow(2, 8.3), view.WholeDocumentWidth, 0.1);
            Assert.Equal(GeoCanvasScale.Intermediate, view.GeoCanvasScale);
        }

        [Fact]
        public void CenterOnFitMakesTheBoxFillTheCanvas()
        {
            // The box runs 40°N to 50°N and 10°W to 10°E.
            var bb = BoundingBox.CreateFromPositionsAndCheck(new LatLon(50, -10), new LatLon(40, 10));
            var view = View(new LatLon(0, 0), 5);

            view.CenterOnFitX(bb);
            var r = view.PosToPixel(bb, out _);
            Near(0, r.X); Near(400, r.Width);

            view.CenterOnFitY(bb);
            r = view.PosToPixel(bb, out _);
            Near(0, r.Y); Near(300, r.Height);

            // ScaleToFit shows all of the box; ScaleToZoom fills the canvas with it.
            view.CenterOnFitXY(bb, LittleGeoView.ZoomType.ScaleToFit);
            r = view.PosToPixel(bb, out _);
            Near(400, r.Width);
            Assert.True(r.Height < 300 && r.Y > 0);
            Near(150, r.Y + r.Height / 2);

            // With the default zoom type, height is the side that fills the canvas, and the width
            // overflows evenly on both sides.
            view.CenterOnFitXY(bb);
            r = view.PosToPixel(bb, out _);
            Near(300, r.Height);
            Assert.True(r.Width > 400 && r.X < 0);
            Near(200, r.X + r.Width / 2);
        }

        [Fact]
        public void BoxAcrossTheDateLineIsOneRectangle()
        {
            // Centring on longitude 180 makes the view box straddle the antimeridian.
            var view = View(new LatLon(0, 180), 5);
            Assert.True(view.BoundingBox.IsAntimeridien);

            // 170..-170 is checked into 170..190: 20 degrees of 8192 px.
            var bb = BoundingBox.CreateFromPositionsAndCheck(new LatLon(10, 170), new LatLon(-10, -170));
            // 20/360 × 8192 ≈ 455.1 px, centred on x = 200 because the box is centred on 180°.
            var width = 20 / 360.0 * 8192;

            var r = view.PosToPixel(bb, out _);
            Near(200 - width / 2, r.X); Near(width, r.Width);
            // PosToPixelNewSchool can return a second rectangle for a split box. An empty second
            // rectangle here means one rectangle covers the whole box.
            r = view.PosToPixelNewSchool(bb, out var second);
            Near(200 - width / 2, r.X); Near(width, r.Width);
            Assert.True(second.IsEmpty);

            // East of the date line stays east of the centre.
            Assert.True(view.PosToPixel(new LatLon(0, -175)).X > 300);
            Assert.True(view.PosToPixel(new LatLon(0, 175)).X < 100);
            // 100 px east of the centre is 100/8192 × 360 ≈ 4.39°, so the longitude is 184.39
            // rather than being wrapped to −175.61.
            Near(184.39, view.PixelToPos(new Point2DF(300, 150)).Longitude, 0.01);
        }
    }
}
