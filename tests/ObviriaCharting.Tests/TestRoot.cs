/*
 * Shared fixtures for the charting tests. They provide a per-run temporary folder registered with
 * LocalFilesAndFolders, where the tile disk cache lives, and helpers that build solid-colour
 * tiles, write them in the cache's file layout and compare colours. The static constructor runs
 * before any member is first used, so the folder exists and is registered before a test touches
 * the cache. The folder is deleted when the process exits.
 */
using System.IO;
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;
using Xunit;

// LocalFilesAndFolders and MelnerioNinject are process-wide: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObviriaCharting.Tests
{
    /// <summary>
    /// One temporary root for the whole run; the tile disk cache lives under it.
    /// </summary>
    static class TestRoot
    {
        /// <summary>
        /// A new GUID per run keeps each run's cache apart from earlier ones.
        /// </summary>
        public static readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ObviriaChartingTests_" + System.Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Opaque colours that tests use to tell which source produced a tile.
        /// </summary>
        public static readonly GenColor Green = GenColor.FromArgb(255, 0, 160, 0);
        public static readonly GenColor Blue = GenColor.FromArgb(255, 0, 0, 200);

        static TestRoot()
        {
            Directory.CreateDirectory(Path);
            LocalFilesAndFolders.Initialize(Path);
            // Cleanup is best-effort: any failure to delete is swallowed so process exit goes on.
            System.AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Path, true); } catch { } };
        }

        /// <summary>
        /// The cache layout: root/CysaTec.Charting.Application.TileCache/Source/X_Y_L.png.
        /// </summary>
        public static string TilePath(ChartSource source, VirtualEarthTileKey key)
        {
            return System.IO.Path.Combine(Path, "CysaTec.Charting.Application.TileCache", source.ToString(), $"{key.TileX}_{key.TileY}_{key.Level}.png");
        }

        public static GenBitmap Tile(GenColor color)
        {
            // 256 x 256, the tile size the tests sample at (128, 128).
            var bitmap = GenBitmap.FromSize(new Size2D(256, 256));
            using (var graphics = GenGraphics.FromImage(bitmap))
                graphics.FillRectangle(new Rectangle2D(0, 0, 256, 256), color);
            return bitmap;
        }

        public static void WriteTile(ChartSource source, VirtualEarthTileKey key, GenColor color)
        {
            var fileName = TilePath(source, key);
            // Creates the source folder first, since the cache may not have made it yet.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileName));
            using (var bitmap = Tile(color))
                bitmap.Save(fileName, GenImageFormat.Png);
        }

        public static void AssertColor(GenColor expected, GenColor actual)
        {
            // Compared as HexColor strings, so a failure message shows both colours.
            Assert.Equal(expected.HexColor, actual.HexColor);
        }
    }
}
