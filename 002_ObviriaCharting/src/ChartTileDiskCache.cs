/*
 * Stores chart tiles as PNG files under the charting cache folder, with one subfolder per chart
 * source named after the source value and one file per tile key. Every public method catches its
 * own exceptions, so callers get false or null instead of an I/O error.
 */
using GenDrawing;
using Obviria.Core.Data;
using System;

namespace Obviria.Charting
{
    class ChartTileDiskCache
    {
        /// <summary>
        /// The same id always maps to the same path: the cache root, then the source's name, then
        /// the key's neutral string plus .png.
        /// </summary>
        private static string ChartTileIdToFullFileName(ChartTileId id)
        {
            return System.IO.Path.Combine(LocalFilesAndFolders.ChartingApplicationCache, id.Source.ToString(), id.Key.NeutralKeyString + ".png");
        }

        private static void ClearDiskCache()
        {
            // Only the folder that tiles of the None source are written to is emptied; other
            // sources' tiles stay. Nothing here creates that folder, and Directory.GetFiles throws
            // when it is missing.
            var fileNames = System.IO.Directory.GetFiles(System.IO.Path.Combine(LocalFilesAndFolders.ChartingApplicationCache, "None"));
            foreach (var fileName in fileNames)
            {
                System.IO.File.Delete(fileName);
            }
        }

        public bool SaveChartTile(ChartTileId id, GenBitmap tileBitmap)
        {
            bool hasBeenSaved = true;
            try
            {
                var fileName = ChartTileIdToFullFileName(id);

                var directoryName = System.IO.Path.GetDirectoryName(fileName);
                // The source subfolder is created on the first save for that source.
                if (!System.IO.Directory.Exists(directoryName))
                    System.IO.Directory.CreateDirectory(directoryName);

                tileBitmap.Save(fileName, GenImageFormat.Png);
            }
            catch (Exception ex)
            {
                Logger.Error("ChartTileDiskCache.SaveChartTile", ex);
                // Any failure, from path building to encoding, is logged and reported as false
                // rather than thrown.
                hasBeenSaved = false;
            }

            return hasBeenSaved;
        }

        public bool IsInDiskCache(ChartTileId id)
        {
            try
            {
                if (System.IO.File.Exists(ChartTileIdToFullFileName(id)))
                    return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, nameof(IsInDiskCache));
            }

            // Errors while checking are logged and treated as absent.
            return false;
        }

        public GenBitmap LoadChartTile(ChartTileId id)
        {
            GenBitmap tileBitmap = null;

            try
            {
                var fileName = ChartTileIdToFullFileName(id);
                if (System.IO.File.Exists(fileName))
                {
                    // The loaded bitmap goes to the caller, which must dispose it. A missing file
                    // and a file that fails to load both give null.
                    tileBitmap = GenBitmap.FromFile(fileName);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ChartTileDiskCache.LoadChartTile", ex);
                tileBitmap = null;
            }

            return tileBitmap;
        }
    }
}
