/*
 * Exercises ChartTileUberProvider's lookup chain. It tries the disk cache under TestRoot first,
 * then the handed-in TestAzureDAL, then download or generation, and writes the tiles it finds back
 * to disk when the disk cache is on. TestAzureDAL logs every request in Asked, so each test can
 * check which lookups reached it. TestRoot.WriteTile seeds the cache with solid-colour files, and
 * TilePath checks what got written. Each test uses its own tile X values because the cache folder
 * under TestRoot.Path is shared by the whole run.
 */
using System.IO;
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Charting;
using Obviria.Core;
using Xunit;

namespace ObviriaCharting.Tests
{
    /// <summary>
    /// H1: ChartTileUberProvider and ChartTileDiskCache.
    /// </summary>
    public class ChartTileTests
    {
        /// <summary>
        /// Reads the centre of a 256 x 256 tile; seeded tiles are one solid colour, so this single
        /// pixel tells which source supplied the tile.
        /// </summary>
        static GenColor Middle(GenBitmap bitmap) => bitmap.GetPixel(128, 128);

        [Fact]
        public void UberProvider_DiskCacheThenHandedInAzureDal_MissingOsmTileStaysAbsent()
        {
            // Three level-5 keys that differ only in X: one seeded on disk, one held only by the
            // DAL, one found nowhere.
            var onDisk = new VirtualEarthTileKey(15, 11, 5);
            var inAzure = new VirtualEarthTileKey(16, 11, 5);
            var nowhere = new VirtualEarthTileKey(17, 11, 5);
            TestRoot.WriteTile(ChartSource.OpenStreetMap, onDisk, TestRoot.Green);
            var azure = new TestAzureDAL();
            azure.Tiles[inAzure] = TestRoot.Blue;
            // No land masker is given; nothing in this test asks for generated land.
            var provider = new ChartTileUberProvider(new ChartTileDiskCache(), azure, null);

            // The green disk tile comes back and the DAL log stays empty, so disk is consulted
            // before the DAL.
            TestRoot.AssertColor(TestRoot.Green, Middle(provider.CreateTileBitmap(onDisk, ChartSource.OpenStreetMap, false)));
            Assert.Empty(azure.Asked);

            // With no disk file the DAL is asked once with the same source, clipSea flag and key,
            // and its tile is then saved under the cache path checked below.
            TestRoot.AssertColor(TestRoot.Blue, Middle(provider.CreateTileBitmap(inAzure, ChartSource.OpenStreetMap, true)));
            Assert.Equal((ChartSource.OpenStreetMap, true, inAzure), Assert.Single(azure.Asked));
            Assert.True(File.Exists(TestRoot.TilePath(ChartSource.OpenStreetMap, inAzure)));

            // OpenStreetMap has no tile URL: nothing to download, nothing written to the cache.
            Assert.Null(provider.CreateTileBitmap(nowhere, ChartSource.OpenStreetMap, false));
            // The miss still reached the DAL; that request is counted at the end of the test.
            Assert.False(File.Exists(TestRoot.TilePath(ChartSource.OpenStreetMap, nowhere)));

            // The Azure tile now comes from disk, whatever clipSea asks.
            TestRoot.AssertColor(TestRoot.Blue, Middle(provider.TryGetFromDiskCache(inAzure, ChartSource.OpenStreetMap, false)));
            provider.CreateTileBitmap(inAzure, ChartSource.OpenStreetMap, false);
            // Two requests: the inAzure one and the earlier miss for nowhere, so the call just
            // above was served from the disk copy without a third DAL request.
            Assert.Equal(2, azure.Asked.Count);
        }

        [Fact]
        public void UberProvider_LevelZero_DiskCacheOff_AndGeneratedWhiteLand()
        {
            var azure = new TestAzureDAL();
            // This provider gets a land masker, which the ChartSource.None generation below needs.
            var provider = new ChartTileUberProvider(new ChartTileDiskCache(), azure, new TestLandMasker());

            // Level 0 is never fetched nor generated.
            Assert.Null(provider.CreateTileBitmap(new VirtualEarthTileKey(0, 0, 0), ChartSource.OpenStreetMap, false));
            Assert.Empty(azure.Asked);

            // Without the disk cache the Azure DAL is asked even for a tile on disk, and nothing is written.
            var key = new VirtualEarthTileKey(20, 11, 5);
            // Disk is seeded green and the DAL blue for the same key, so the returned colour shows
            // which one answered.
            TestRoot.WriteTile(ChartSource.Esri_Grey, key, TestRoot.Green);
            azure.Tiles[key] = TestRoot.Blue;
            // UseDiskCache is a mutable switch on the provider; it is set back to true before the
            // land part of the test.
            provider.UseDiskCache = false;
            TestRoot.AssertColor(TestRoot.Blue, Middle(provider.CreateTileBitmap(key, ChartSource.Esri_Grey, false)));
            // The green file is on disk, yet the disk lookup gives null while the switch is off.
            Assert.Null(provider.TryGetFromDiskCache(key, ChartSource.Esri_Grey, false));
            provider.UseDiskCache = true;

            // Source None: white land drawn through the masker, which is used only for clipSea tiles.
            var land = new VirtualEarthTileKey(21, 11, 5);
            // Without clipSea the None source yields no tile at all.
            Assert.Null(provider.CreateTileBitmap(land, ChartSource.None, false));
            var tile = provider.CreateTileBitmap(land, ChartSource.None, true);
            // x 60 lies in the masker's land half (x 0 to 127) and is painted white; x 200 is sea
            // and keeps alpha 0.
            TestRoot.AssertColor(GenColor.White, tile.GetPixel(60, 128));
            Assert.Equal(0, tile.GetPixel(200, 128).A);
            // The generated land tile is cached under the None source folder like any fetched
            // tile.
            Assert.True(File.Exists(TestRoot.TilePath(ChartSource.None, land)));
        }

        [Fact]
        public void GenerateTileBitmap_NullDownload_GivesNoTileInsteadOfThrowing()
        {
            // An OpenStreetMap tile id; as the first test shows, this source has nothing to
            // download.
            var id = new ChartTileId { Key = new VirtualEarthTileKey(22, 11, 5), Source = ChartSource.OpenStreetMap };

            // The download gives null, and GenerateTileBitmap is expected to pass that null
            // through as null rather than throw.
            Assert.Null(ChartTileGeneratorAndDownloaderTools.DownloadTileBitmap(id));
            Assert.Null(ChartTileGeneratorAndDownloaderTools.GenerateTileBitmap(id, null));
        }
    }
}
