/*
 * Stores and reads chart tile images as PNG files under the charting cache folder, with one
 * subfolder per chart source. Saving, the existence check and loading all build the same path
 * through ChartTileIdToFullFileName, so they always agree on where a tile lives. Each public
 * method catches any exception, logs it and reports failure as false or null rather than throwing.
 */
using GenDrawing;
using System;
using System.IO;
using Obviria.BusinessObjects;
using Obviria.Core.Data;

namespace Obviria.Charting
{
    internal class ChartTileDiskCache
    {
        /// <summary>
        /// The path is the cache folder, then the source enum name as a folder, then the key's
        /// neutral string plus ".png". Two ids that differ only in source therefore land in
        /// different folders.
        /// </summary>
        private static string ChartTileIdToFullFileName(ChartTileId id)
        {
            return Path.Combine(LocalFilesAndFolders.ChartingApplicationCache, id.Source.ToString(), id.Key.NeutralKeyString + ".png");
        }

        public bool SaveChartTile(ChartTileId id, GenBitmap tileBitmap)
        {
            bool ret = true;
            try
            {
                string fileFullName = ChartTileIdToFullFileName(id);
                string directoryFullName = Path.GetDirectoryName(fileFullName);
                // The folder is created first so that Save does not fail on a missing directory;
                // CreateDirectory also creates any missing parent folders.
                if (!Directory.Exists(directoryFullName))
                    Directory.CreateDirectory(directoryFullName);
                tileBitmap.Save(fileFullName, GenImageFormat.Png);
            }
            catch (Exception e)
            {
                Logger.Error("ChartTileDiskCache.SaveChartTile", e);
                ret = false;
            }
            return ret;
        }

        public bool IsInDiskCache(ChartTileId id)
        {
            try

            {
                string fileFullName = ChartTileIdToFullFileName(id);
                if (File.Exists(fileFullName))
                    return true;

            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return false;
        }

        public GenBitmap LoadChartTile(ChartTileId id)
        {
            GenBitmap ret = null;
            try
            {
                string fileFullName = ChartTileIdToFullFileName(id);
                // A missing file returns null without logging, and so does a failed read, so
                // callers cannot tell a cache miss from an unreadable file.
                if (File.Exists(fileFullName))
                    ret = GenBitmap.FromFile(fileFullName);

            }
            catch (Exception e)
            {
                Logger.Error("ChartTileDiskCache.LoadChartTile", e);
                ret = null;
            }

            return ret;
        }
    }
}
