/*
 * Drives a chart view control that paints into an in-memory Skia raster surface, as the map page
 * does. CreateControl gives each test a fresh control with an empty layer collection and the
 * requested size, centre and level. One test repaints until a cached tile shows on the surface.
 * The other feeds pointer, click, pinch and animated-zoom input, then checks the view's level and
 * its pixel/position mapping.
 */
using System.Threading;
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Charting;
using Obviria.Charting.DNS;
using Obviria.Core;
using Obviria.CoreGeo;
using SkiaSharp;
using Xunit;

namespace ObviriaCharting.Tests
{
    /// <summary>
    /// H2: ChartViewControlDNS painting on a raster SKSurface, as the map page does.
    /// </summary>
    public class ChartViewControlTests
    {
        static ChartViewControlDNS CreateControl(SKSurface surface, Size2D size, LatLon center, double level)
        {
            var control = new ChartViewControlDNS(surface);
            control.GeoView.SetLayers(new GeoLayerCollection());
            control.SetSize(size);
            control.GeoView.Center = center;
            control.GeoView.Level = level;
            return control;
        }

        [Fact]
        public void PaintOnSurface_ShowsTheCachedChartTile()
        {
            // The level-3 tile (3,2) fills the 256 px canvas centred on its middle.
            TestRoot.WriteTile(ChartSource.OpenStreetMap, new VirtualEarthTileKey(3, 2, 3), TestRoot.Green);
            using var surface = SKSurface.Create(new SKImageInfo(256, 256));
            // The top-left of level-4 tile (7,5) is the middle of level-3 tile (3,2), since 7 =
            // 2×3+1 and 5 = 2×2+1, so at level 3 that tile fills the canvas.
            var control = CreateControl(surface, new Size2D(256, 256), VirtualEarthTileKey.TileKeyToPos(new VirtualEarthTileKey(7, 5, 4)), 3);
            control.GeoView.Layers.Add(ChartingApiWithoutIoc.CreateChartLayer(ChartSource.OpenStreetMap, 0));
            var dirty = new AutoResetEvent(false);
            control.Dirty += (s, e) => dirty.Set();

            // One tile is loaded in the background per frame; each load asks for a repaint.
            var expected = new SKColor(0, 160, 0);
            var pixel = SKColors.Empty;
            for (int frame = 0; frame < 60 && pixel != expected; frame++)
            {
                // Reset before painting so the wait below ends only on a Dirty raised after this
                // frame, not on a leftover signal from an earlier one.
                dirty.Reset();
                control.PaintOnSurface();
                using (var image = surface.Snapshot())
                using (var bitmap = SKBitmap.FromImage(image))
                    pixel = bitmap.GetPixel(128, 160);
                // Each wait is capped at 2 s and the loop at 60 frames, so a tile that never loads
                // fails the assert instead of hanging the run.
                dirty.WaitOne(2000);
            }
            Assert.Equal(expected, pixel);
        }

        [Fact]
        public void PointerAndZoom_RaiseLatLonEventsAndChangeTheLevel()
        {
            using var surface = SKSurface.Create(new SKImageInfo(400, 300));
            var control = CreateControl(surface, new Size2D(400, 300), new LatLon(44, -2), 6);
            LatLon moved = null, clicked = null;
            control.MouseMove += (s, pos) => moved = pos;
            control.MouseLeftClick += (s, pos) => clicked = pos;
            var pointer = new Point2D(300, 100);
            // Read before any input: it is what both events must report and what the pinch must
            // keep under the pointer.
            var underPointer = control.GeoView.PixelToPos(pointer);

            control.OnPointerMove(pointer, false);
            Assert.Equal(underPointer, moved);
            control.OnClick(pointer, true, false);
            Assert.Equal(underPointer, clicked);

            // Pinch: the level grows and the point under the fingers stays there.
            control.OnZoomSpeedControl(new Point2DF(300, 100), 0.5f);
            Assert.Equal(6.5, control.GeoView.Level, 3);
            var back = control.GeoView.PosToPixel(underPointer);
            Assert.InRange(back.X, 299f, 301f);
            Assert.InRange(back.Y, 99f, 101f);

            // Animated zoom about the centre, driven by the paints, stops at the lowest level (3).
            var center = control.GeoView.Center;
            // From 6.5, minus 10 levels would go far below 3; the asserts expect the level held at
            // 3 and the centre's latitude unchanged after one paint.
            control.OnZoomAnimate(LatLon.Empty, -10, 1);
            Thread.Sleep(20);
            control.PaintOnSurface();
            Assert.Equal(3, control.GeoView.Level, 3);
            Assert.Equal(center.Latitude, control.GeoView.Center.Latitude, 6);
        }
    }
}
