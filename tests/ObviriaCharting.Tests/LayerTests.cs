/*
 * Draws layers into an offscreen GeoView and checks the shapes and pixels they produce. The first
 * test builds a mini surf spot layer directly from the test DALs, without the container. The
 * second builds chart and zone layers through the container's IGeoLayerFactory. Each test draws
 * before inspecting shapes or hit testing, because the layers produce their shapes while the view
 * draws. The second test relies on TestModule's singleton bindings to reach the same DAL instances
 * the factory used.
 */
using System.Collections.Generic;
using System.Linq;
using GenDrawing;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Charting.DNS;
using Obviria.Core;
using Obviria.CoreGeo;
using Xunit;

namespace ObviriaCharting.Tests
{
    /// <summary>
    /// H3: the layers, built without the container for the phone, and through GeoLayerFactory
    /// bound by the Ninject module.
    /// </summary>
    public class LayerTests
    {
        /// <summary>
        /// Renders every layer of the view into a new canvas-sized bitmap and returns it for pixel
        /// checks.
        /// </summary>
        static GenBitmap Draw(GeoView view)
        {
            var bitmap = GenBitmap.FromSize(view.CanvasSize, true);
            using (var graphics = GenGraphics.FromImage(bitmap))
                view.Draw(graphics);
            return bitmap;
        }

        [Fact]
        public void MiniSurfSpotLayer_ShowsNewSpotsAndStupidSpots_AndATapFindsTheSpot()
        {
            var hossegor = new SurfSpot { FID = 50, SpotName = "Hossegor", Position = LatLon.FromLatLonDegree(43.60, -1.45) };
            var old = new SurfSpot { FID = 12, SpotName = "Old", Position = LatLon.FromLatLonDegree(43.55, -1.50) };
            // Built without Ninject from the test DALs; only Hossegor and Old come from the spot
            // DAL, the other spots shown come from StupidSpots.json.
            var layer = ChartingApiWithoutIoc.CreateMiniSurfSpotLayer(new TestSurfSpotDAL(hossegor, old), new TestSurfZoneDAL(), 1);
            layer.Visible = true;
            // A 400 px view at level 11 centred near both test spots.
            var view = new GeoView { CanvasSize = new Size2D(400, 400), Center = LatLon.FromLatLonDegree(43.6, -1.49), Level = 11 };
            view.AddLayer(layer);
            // Drawing fills the layer's shapes for this view; the bitmap itself is not inspected.
            Draw(view);

            var shapes = layer.GetShapes(view);
            // Keyed by spot name, so two points with the same name would throw here.
            var points = shapes.OfType<PointShape>().ToDictionary(p => ((SurfSpot)p.BusinessObject).SpotName);
            // FID < 40 is hidden; StupidSpots.json adds the two spots in view (Lacanau is not).
            Assert.Equal(new[] { "Hossegor", "La Graviere", "Les Cavaliers" }, points.Keys.OrderBy(n => n));
            // Each kind of spot gets its own colour: white for the DAL spot, blue and grey for the
            // two added ones.
            TestRoot.AssertColor(GenColor.White, points["Hossegor"].Color);
            TestRoot.AssertColor(GenColor.Blue, points["La Graviere"].Color);
            TestRoot.AssertColor(GenColor.Gray, points["Les Cavaliers"].Color);
            // Labels show beyond level 10.
            Assert.Contains(shapes.OfType<TextShape>(), t => t.Text.Trim() == "Hossegor");

            // A tap at the spot's exact position must hit one shape, whose business object is the
            // very SurfSpot instance given to the DAL.
            var tapped = view.GetIntersectedShapes(hossegor.Position);
            Assert.Same(hossegor, Assert.Single(tapped).Item1.BusinessObject);
        }

        [Fact]
        public void GeoLayerFactory_ThroughNinject_UsesTheHandedInDals()
        {
            // Both come from the container; the cast works because TestModule binds TestAzureDAL
            // as a singleton, so this is the instance the factory's layers use.
            var factory = MelnerioNinject.Get<IGeoLayerFactory>();
            var azure = (TestAzureDAL)MelnerioNinject.Get<IChartTileAzureDAL>();
            // Every key now gives a blue tile, so the chart layer finds a tile wherever it asks.
            azure.Everywhere = TestRoot.Blue;

            var view = new GeoView { CanvasSize = new Size2D(256, 256), Center = VirtualEarthTileKey.TileKeyToPos(new VirtualEarthTileKey(7, 5, 4)), Level = 3 };
            view.AddLayer(factory.CreateChartLayer(ChartSource.VirtualEarth5Modern, true, false));
            var zones = factory.CreateSurfZoneLayer();
            zones.Visible = true;
            view.AddLayer(zones);

            // The chart tiles come from the handed-in Azure DAL in one frame.
            TestRoot.AssertColor(TestRoot.Blue, Draw(view).GetPixel(128, 160));
            // Pixel (128, 160) falls in tile (3, 2) at level 3, and that key must be among the
            // requests, logged with seaClip false.
            Assert.Contains(azure.Asked, a => a == (ChartSource.VirtualEarth5Modern, false, new VirtualEarthTileKey(3, 2, 3)));
            // The zones come from the handed-in zone DAL.
            var landes = MelnerioNinject.Get<ISurfZoneDAL>().GetSurfZone(SurfZone.Landes);
            // Reference equality: a zone shape carries the very SurfZone object held by the
            // singleton zone DAL.
            Assert.Contains(zones.GetShapes(view), s => s.BusinessObject == landes);
        }
    }
}
