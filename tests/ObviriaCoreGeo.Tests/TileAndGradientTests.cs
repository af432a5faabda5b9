using System;
using System.Collections.Generic;
using System.Linq;
using GenDrawing;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.GenDrawing;
using Xunit;

namespace ObviriaCoreGeo.Tests
{
    // G3: the tile pyramid of TileDisplaySystem and the colour scales of LinearColorGradient.
    public class TileAndGradientTests
    {
        class Tile : IDisposable
        {
            public VirtualEarthTileKey Key;
            public bool Disposed;
            public void Dispose() { Disposed = true; }
        }

        static string Keys(IEnumerable<VirtualEarthTileKey> keys) => string.Join(" ", keys.Select(k => k.ToString()));

        [Fact]
        public void LoadsTheViewTilesAndDrawsCachedParentsWhileZoomingIn()
        {
            // 512 px at level 5 around Labenne: tiles 14..16 x 10..12 are visible.
            var view = new LittleGeoView { CanvasSize = new Size2D(512, 512), Center = LatLon.LabenneOcean, Level = 5 };
            var loaded = new List<Tile>();
            using var tiles = new TileDisplaySystem<Tile>(view, key => { var t = new Tile { Key = key }; loaded.Add(t); return t; });

            // Finest level first, then every coarser level down to 0.
            var toLoad = tiles.GetTilesToDownload();
            Assert.Equal(5, toLoad[0].Level);
            Assert.Equal(new[] { 5, 4, 3, 2, 1, 0 }, toLoad.Select(k => k.Level).Distinct());
            Assert.Empty(tiles.GetTilesToDraw());

            tiles.LoadNext();
            Assert.Equal(toLoad[0], Assert.Single(loaded).Key);
            tiles.LoadAll();
            Assert.Empty(tiles.GetTilesToDownload());

            var drawn = tiles.GetTilesToDraw().Select(t => t.Key).ToList();
            Assert.Equal("14_10_5 15_10_5 16_10_5 14_11_5 15_11_5 16_11_5 14_12_5 15_12_5 16_12_5", Keys(drawn));
            Assert.Contains(toLoad[0], drawn);

            // Level 6.2 draws level 7 keys: none is cached, so their level 5 ancestors stand in, once each.
            view.Level = 6.2;
            Assert.Equal("15_11_5 16_11_5 15_12_5 16_12_5", Keys(tiles.GetTilesToDraw().Select(t => t.Key)));
            Assert.All(tiles.GetTilesToDownload(), k => Assert.Equal(6, k.Level));

            // Far away only the coarse levels that still cover the view are kept.
            view.Center = new LatLon(-40, 100);
            tiles.DisposeUnusedTiles();
            Assert.All(loaded.Where(t => t.Key.Level >= 2), t => Assert.True(t.Disposed, t.Key.ToString()));
            Assert.Contains(loaded, t => t.Key.Level == 1 && !t.Disposed);
        }

        [Fact]
        public void OverzoomLoadsCoarserTiles()
        {
            var view = new LittleGeoView { CanvasSize = new Size2D(512, 512), Center = LatLon.LabenneOcean, Level = 5.7 };
            // Rounded to nearest, then lowered by the overzoom: 5.7 gives 6, and 5 with overzoom 1.
            Assert.Equal(6, new TileDisplaySystem<Tile>(view, k => null).GetTilesToDownload()[0].Level);
            Assert.Equal(5, new TileDisplaySystem<Tile>(view, k => null, 1).GetTilesToDownload()[0].Level);
        }

        static readonly byte[] RedGreenBlue = { 255, 0, 0, 0, 255, 0, 0, 0, 255 };

        [Fact]
        public void GradientColoursValuesByRangeAndStep()
        {
            var gradient = new LinearColorGradient(RedGreenBlue, new MinMax(0, 9));
            Assert.Equal(GenColor.Red, gradient.GetColor(2.9f));
            Assert.Equal(GenColor.Green, gradient.GetColor(3f));
            Assert.Equal(GenColor.Blue, gradient.GetColor(9f));
            // Out of range and NoData are transparent.
            Assert.Equal(0, gradient.GetColor(9.5f).A);
            Assert.Equal(0, gradient.GetColor(-0.5f).A);
            Assert.Equal(0, gradient.GetColor(DataMatrix.NoData).A);

            // A step floors the value first: 5.9 counts as 3.
            Assert.Equal(GenColor.Green, new LinearColorGradient(RedGreenBlue, new MinMax(0, 9), 3).GetColor(5.9f));

            // Depth presets run from the deepest value (first colour) to 0 (last colour).
            var depth = LinearColorGradient.CreateForDepth(new MinMax(-15, 0), PaletteKind.Deep);
            Assert.Equal(new MinMax(-20, 0).Size, depth.MinMax.Size);
            var colours = depth.GetColors();
            Assert.Equal(colours[0], depth.GetColor(-20));
            Assert.Equal(colours[colours.Length / 2], depth.GetColor(-10));
            Assert.Equal(colours[^1], depth.GetColor(0));
            Assert.Equal(0, depth.GetColor(-21).A);
        }

        [Fact]
        public void PaletteCanBeInvertedAndOversampled()
        {
            var gradient = new LinearColorGradient(RedGreenBlue, new MinMax(0, 9));

            var five = gradient.OverSampleColors(5).GetColors();
            Assert.Equal(new[] { GenColor.Red, GenColor.FromArgb(255, 127, 127, 0), GenColor.Green, GenColor.FromArgb(255, 0, 127, 127), GenColor.Blue }, five);

            gradient.InvertColors();
            Assert.Equal(new[] { GenColor.Blue, GenColor.Green, GenColor.Red }, gradient.GetColors());
            Assert.Equal(GenColor.Red, gradient.GetColor(9f));
        }
    }
}
