using System;
using System.IO;
using GenDrawing;
using GenDrawing.GpuInterfaces;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.CoreGeo;
using Obviria.GenDrawing;
using Xunit;
using static ObviriaWidgetImageFactory.Tests.SurfometerTests;

namespace ObviriaWidgetImageFactory.Tests
{
    // W4: the wave map image over the chart layer, with the tiles the caller's DAL hands in.
    public class WaveMapTests : IDisposable
    {
        // 10° x 10° off Brittany, 0 m on the west edge rising to 10 m on the east edge.
        static readonly BoundingBox Box = BoundingBox.CreateFromRawPositions(-10, 50, 0, 40);
        readonly string _Root = Path.Combine(Path.GetTempPath(), "wavemap-" + Guid.NewGuid().ToString("N"));
        readonly IGribImageCreator _Creator;

        public WaveMapTests()
        {
            Directory.CreateDirectory(_Root);
            LocalFilesAndFolders.Initialize(_Root);
            GpuObjectsFactoryInstance.SetInstance(new SoftwareGpuObjectsFactory());
            _Creator = MelnerioNinject.Get<IGribImageCreator>();
        }

        public void Dispose() => Directory.Delete(_Root, true);

        static DataMatrix Waves()
        {
            var size = new Size2D(11, 11);
            var data = new float[121];
            for (int i = 0; i < data.Length; i++)
                data[i] = i % 11;
            return new DataMatrix(AffineProjection.FromBoundingBox(Box, size), data, size, DateTime.UtcNow, null);
        }

        [Fact]
        public void W4_WaveMapIsDrawnOverTheChartTiles()
        {
            using var map = _Creator.CreateWavesImage(Waves(), Box, new Size2D(400, 300), ChartSource.None, true);

            // The box is fitted in the middle (x 84..316); the chart's tiles show on both sides.
            Assert.Equal(GenColor.LandBrown, map.GetPixel(20, 100));
            Assert.Equal(GenColor.LandBrown, map.GetPixel(380, 100));
            // Heights through the rainbow scale: 0.5 m violet-blue, 5 m green, 9.5 m red.
            static bool Violet(GenColor c) => c.B > 180 && c.R < 120 && c.G < 40;
            static bool Red(GenColor c) => c.R > 230 && c.G < 60 && c.B < 20;
            Assert.True(Violet(map.GetPixel(96, 100)));
            Assert.True(Near(map.GetPixel(200, 100), GenColor.FromArgb(0, 200, 0), 12));
            Assert.True(Red(map.GetPixel(304, 100)));
            // The legend strip at the bottom: the 0.25 m colour first, then the 10 m one, with labels.
            Assert.True(Violet(map.GetPixel(5, 295)));
            Assert.True(Red(map.GetPixel(395, 295)));
            Assert.True(Count(map, new Rectangle2D(0, 266, 400, 22), c => c.R < 170 && c.G < 170 && c.B < 170) > 150, "labels and ticks");

            // The tiles went through the chart layer's own disk cache.
            Assert.NotEmpty(Directory.GetFiles(Path.Combine(_Root, "CysaTec.Charting.Application.TileCache", "None"), "*.png"));
            Assert.True(FakeChartTileDAL.Calls > 0);
        }

        [Fact]
        public void ImageColoursValuesAboveTheRangeWithTheOverColour()
        {
            using var map = _Creator.CreateImage(Waves(), Box, new Size2D(400, 300), 0, 5, 0, PaletteKind.Rainbow, false, GenColor.Black, null);

            Assert.Equal(GenColor.LandBrown, map.GetPixel(20, 100));
            Assert.Equal(GenColor.Black, map.GetPixel(290, 100));
            Assert.NotEqual(GenColor.Black, map.GetPixel(110, 100));
        }
    }

    /// <summary>The tile store the program hands in: every tile is plain LandBrown.</summary>
    public class FakeChartTileDAL : IChartTileAzureDAL
    {
        public static int Calls;

        public GenBitmap Get(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key)
        {
            Calls++;
            var tile = GenBitmap.FromSize(new Size2D(256, 256), true);
            using (var g = GenGraphics.FromImage(tile))
                g.Clear(GenColor.LandBrown);
            return tile;
        }

        public bool InsertOrUpdate(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key, Stream stream, string contentType) => throw new NotSupportedException();
        public bool InsertOrUpdate(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key, GenBitmap bitmap) => throw new NotSupportedException();
        public bool SetExpiration(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key, TimeSpan timeToLive) => throw new NotSupportedException();
        public string ParametersToPath(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key) => throw new NotSupportedException();
    }

    /// <summary>Found by MelnerioNinject's kernel, which loads the modules of the Obviria*.dll assemblies.</summary>
    public class TestModule : Ninject.Modules.NinjectModule
    {
        public override void Load()
        {
            Bind<IChartTileAzureDAL>().To<FakeChartTileDAL>();
        }
    }
}
