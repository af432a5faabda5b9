/*
 * Drives a GeoView offscreen with the software GPU factory. Point, text, segment and gradient-grid
 * shapes are drawn into a 256 px bitmap and checked pixel by pixel. The tests then check hit
 * testing, hover and click handling, when layer shapes are rebuilt, and drag scrolling. Each test
 * builds a fresh view with View() and renders it with Draw(); a layer's shapes can be hit only
 * after a draw. CountingLayer counts how often the view asks a layer for its shapes.
 */
using System;
using System.Collections.Generic;
using GenDrawing;
using GenDrawing.GpuInterfaces;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.CoreGeo;
using Obviria.CoreGeo.Shapes;
using Xunit;

namespace ObviriaCoreGeo.Tests
{
    // G2: GeoView drawing its layers offscreen, and hit-testing them.
    public class GeoViewTests
    {
        static readonly GenColor Gold = GenColor.Gold;

        /// <summary>
        /// Runs before every test, since xunit creates a new instance per test, so drawing always
        /// finds a GPU factory set.
        /// </summary>
        public GeoViewTests()
        {
            // As the program's start sets it.
            GpuObjectsFactoryInstance.SetInstance(new SoftwareGpuObjectsFactory());
        }

        // 256 px at level 3 spans 45 degrees around (0, 0); layers are built inside Draw (DisableThreading).
        static GeoView View() => new GeoView
        {
            CanvasSize = new Size2D(256, 256), Center = new LatLon(0, 0), Level = 3,
            BackgroundColor = GenColor.Black, DrawDebugInfos = false, DisableThreading = true
        };

        /// <summary>
        /// Renders into a fresh 256 px bitmap matching View's canvas; the caller disposes it.
        /// </summary>
        static GenBitmap Draw(GeoView view)
        {
            var bmp = GenBitmap.FromSize(256, 256);
            using (var g = GenGraphics.FromImage(bmp))
                view.Draw(g);
            return bmp;
        }

        /// <summary>
        /// A gold 10 px point at the view centre; the name becomes its BusinessObject, which a
        /// shape needs in order to be hit.
        /// </summary>
        static PointShape Spot(string name) =>
            new PointShape(new LatLon(0, 0)) { Color = Gold, SizePixel = 10, BusinessObject = name };

        [Fact]
        public void DrawsGradientGridAndShapesInPriorityOrder()
        {
            var view = View();
            // The spot layer goes in first, but its higher priority draws it over the grid.
            var shapes = new List<IShape>
            {
                Spot("spot"),
                new TextShape(new LatLon(18, 0), "Hello") { Color = GenColor.White, TextHeightPixel = 14 },
                new SegmentShape(new LatLonSegment(new LatLon(-18, -15), new LatLon(-18, 15))) { Color = GenColor.Violet, Width = 3 },
            };
            view.AddLayer(new GenericGeoLayer(shapes, "spots") { Visible = true, Priority = ChartLayerPriority.High });

            // 3x3 cells over -10..10: rows worth 0, 4.5 and 9 from north to south on red, green, blue.
            var matrix = DataMatrix.CreateEmptyFromSizeAndBoundingBox(BoundingBox.CreateFromPositionsAndCheck(new LatLon(10, -10), new LatLon(-10, 10)),
                new Size2D(3, 3), DataTypeAlternatives.BottomAltitude, DateTime.MinValue);
            for (int i = 0; i < 9; i++)
                matrix.Data[i] = (i / 3) * 4.5f;
            // Red, green and blue stops spread over 0 to 9, so 0 is red, 4.5 green and 9 blue.
            var gradient = new LinearColorGradient(new byte[] { 255, 0, 0, 0, 255, 0, 0, 0, 255 }, new MinMax(0, 9));
            view.AddLayer(new GenericGeoLayer(new DataMatrixGradientShape(matrix, gradient), "grid") { Visible = true, Priority = ChartLayerPriority.Low });

            using var bmp = Draw(view);

            // Cells are centred on their samples, so the grid covers -15..15 degrees: 43..213 px.
            Assert.Equal(GenColor.Red, bmp.GetPixel(60, 60));
            Assert.Equal(GenColor.Green, bmp.GetPixel(60, 128));
            Assert.Equal(GenColor.Blue, bmp.GetPixel(200, 200));
            // x 30 and y 225 fall outside 43 to 213 px, so the black background shows.
            Assert.Equal(GenColor.Black, bmp.GetPixel(30, 128));
            Assert.Equal(GenColor.Black, bmp.GetPixel(128, 225));
            Assert.Equal(Gold, bmp.GetPixel(128, 128));
            // The segment's row comes from PosToPixel rather than a hard-coded pixel.
            Assert.Equal(GenColor.Violet, bmp.GetPixel(128, (int)view.PosToPixel(new LatLon(-18, 0)).Y));
            // The strip of rows 0 to 29 lies above the grid, so more than 20 pixels with a high
            // red channel there can only come from the white "Hello" label at 18 N.
            Assert.True(Count(bmp, new Rectangle2D(100, 0, 56, 30), c => c.R > 200) > 20);
        }

        /// <summary>
        /// Counts the pixels of r that pass test, with the right and bottom edges excluded.
        /// </summary>
        static int Count(GenBitmap bmp, Rectangle2D r, Func<GenColor, bool> test)
        {
            int n = 0;
            for (int y = r.Y; y < r.Y + r.Height; y++)
                for (int x = r.X; x < r.X + r.Width; x++)
                    if (test(bmp.GetPixel(x, y))) n++;
            return n;
        }

        [Fact]
        public void PointWithBusinessObjectIsHitWithinTwentyPixels()
        {
            var view = View();
            var spot = Spot("spot");
            // The second point has no business object and is never hit.
            view.AddLayer(new GenericGeoLayer(new List<IShape> { spot, new PointShape(new LatLon(0, 0)) }, "spots") { Visible = true });
            // This layer is left invisible and must not be hit.
            view.AddLayer(new GenericGeoLayer(Spot("hidden"), "hidden"));

            // Only drawn layers can be hit.
            Assert.Empty(view.GetIntersectedShapes(view.PixelToPos(new Point2DF(133, 128))));
            Draw(view).Dispose();

            // Pixel 133 is 5 px right of the spot at 128, and the hit's second item is that
            // distance (4.5 to 5.5); pixel 150 is 22 px away, beyond the 20 px reach.
            var hits = view.GetIntersectedShapes(view.PixelToPos(new Point2DF(133, 128)));
            var hit = Assert.Single(hits);
            Assert.Same(spot, hit.Item1);
            Assert.InRange(hit.Item2, 4.5, 5.5);
            Assert.Empty(view.GetIntersectedShapes(view.PixelToPos(new Point2DF(150, 128))));

            // A tap: the hovered shape carries the business object; no layer consumes the click.
            view.OnMousePosition(new Point2D(140, 130), false);
            Assert.Equal("spot", Assert.Single(view.HoveredShapes).BusinessObject);
            // The click returns false: no layer consumes it.
            Assert.False(view.OnMouseClick(new Point2D(140, 130), true));

            // The hovered point is ringed with a translucent white 15 px dot.
            using var bmp = Draw(view);
            // x 134 is 6 px from the centre, outside the 5 px radius of the gold spot but inside
            // the 7.5 px radius of the ring; the blue channel above 50 shows white over the gold,
            // which has no blue.
            Assert.True(bmp.GetPixel(134, 128).R > 50 && bmp.GetPixel(134, 128).B > 50);
            // x 138 is 10 px out, beyond the ring, so the background shows.
            Assert.Equal(GenColor.Black, bmp.GetPixel(138, 128));

            // Moving away from every shape sets HoveredShapes to null rather than to an empty
            // list.
            view.OnMousePosition(new Point2D(200, 30), false);
            Assert.Null(view.HoveredShapes);
        }

        class CountingLayer : GeoLayer
        {
            /// <summary>
            /// Incremented each time the view asks for shapes.
            /// </summary>
            public int Builds;
            public override List<IShape> GetShapes(IGeoCanvas canvas)
            {
                Builds++;
                return new List<IShape> { Spot("spot") };
            }
        }

        [Fact]
        public void LayerShapesAreRebuiltOnlyWhenDirtyOrTheViewMoves()
        {
            var view = View();
            var layer = new CountingLayer { Visible = true };
            view.AddLayer(layer);

            Draw(view).Dispose();
            using (var bmp = Draw(view))
                Assert.Equal(Gold, bmp.GetPixel(128, 128));
            // Two draws of an unchanged view build the shapes once; the second draw reuses them.
            Assert.Equal(1, layer.Builds);

            // OnDirty forces one rebuild on the next draw.
            layer.OnDirty();
            Draw(view).Dispose();
            Assert.Equal(2, layer.Builds);

            // Moving the view also forces a rebuild.
            view.Scroll(new Point2DF(10, 0));
            Draw(view).Dispose();
            Assert.Equal(3, layer.Builds);

            // A hidden layer is neither rebuilt nor drawn after a scroll; x 148 is where the spot
            // would sit after the two 10 px scrolls.
            layer.Visible = false;
            view.Scroll(new Point2DF(10, 0));
            using (var bmp = Draw(view))
                Assert.Equal(GenColor.Black, bmp.GetPixel(148, 128));
            Assert.Equal(3, layer.Builds);
        }

        [Fact]
        public void DraggingScrollsTheMapUnderTheCursor()
        {
            var view = View();
            view.AddLayer(new GenericGeoLayer(Spot("spot"), "spots") { Visible = true });
            Draw(view).Dispose();
            // The geographic position under pixel (100, 100) before the drag.
            var grabbed = view.PixelToPos(new Point2DF(100, 100));

            // A position with no button pressed sets the grab point and does not scroll.
            view.OnMousePosition(new Point2D(100, 100), false);
            Assert.False(view.HasJustScrolled);
            // Moving by (30, 20) with the button down scrolls, so the grabbed position follows the
            // cursor to about (130, 120) and the hover is cleared.
            view.OnMousePosition(new Point2D(130, 120), true);

            Assert.True(view.HasJustScrolled);
            Assert.Null(view.HoveredShapes);
            var now = view.PosToPixel(grabbed);
            Assert.InRange(now.X, 129.5, 130.5);
            Assert.InRange(now.Y, 118, 122);
        }
    }
}
