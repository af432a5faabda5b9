/*
 * Produces 256x256 chart tiles. The tile's source decides whether its image is downloaded or
 * painted plain white. An optional land masker then restricts what is drawn into the new tile to
 * the land region computed for that tile's key. The masking and copy step runs under one static
 * mutex, so only one thread at a time draws, while downloads happen outside it.
 */
using GenDrawing;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using System;
using System.Threading;

namespace Obviria.Charting
{
    static class ChartTileGeneratorAndDownloaderTools
    {
        /// <summary>
        /// An unnamed mutex, so it serializes threads of this process only. It is released in a
        /// finally block so that a throwing masker cannot leave it held.
        /// </summary>
        private static Mutex _Mutex = new Mutex();

        /// <summary>
        /// Returns a 256x256 tile, or null when the download brings nothing. The None source has
        /// no download, so it needs a land masker to draw white land through.
        /// </summary>
        internal static GenBitmap GenerateTileBitmap(ChartTileId chartTileId, IChartLandMasker chartLandMasker)
        {
            if (chartTileId.Source == ChartSource.None && chartLandMasker == null)
                throw new Exception("GenerateTileBitmap can't work with a chart source None (ie white land) if no chartlandmasker is specified");

            // Created before the source branch, so every path either returns it or disposes it. A
            // returned tile belongs to the caller.
            var tileBitmap = GenBitmap.FromSize(new Size2D(256, 256), true);

            GenBitmap chartBitmap;
            if (chartTileId.Source != ChartSource.None)
            {
                // The download can return null (no URL for the source, or a failure): no tile.
                chartBitmap = DownloadTileBitmap(chartTileId);
                if (chartBitmap == null)
                {
                    tileBitmap.Dispose();
                    return null;
                }
            }
            else
            {
                chartBitmap = GenBitmap.FromSize(new Size2D(256, 256), true);
                using (var bitmapGraphics = GenGraphics.FromImage(chartBitmap))
                {
                    // The rectangle overshoots the bitmap by one pixel on every side, so border
                    // pixels are filled too.
                    bitmapGraphics.FillRectangle(new Rectangle2DF(-1, -1, 258, 258), GenColor.White);
                }
            }

            // The tile key sizes the tile at 256, matching the bitmaps, so the masker's region
            // lines up with them pixel for pixel.
            var tile = new VirtualEarthTile(chartTileId.Key, 256);
            _Mutex.WaitOne();
            try
            {
                // beware this function is not long but it's global.
                if (chartLandMasker != null)
                {

                    // The chart is drawn through the land region the masker builds for this tile.
                    // Both the region and the graphics are disposed while the mutex is still held.
                    using (var region = chartLandMasker.CreateLandRegion(tile, new Size2D(256, 256)))
                    {
                        using (var bitmapGraphics = GenGraphics.FromImage(tileBitmap))
                        {
                            bitmapGraphics.DrawImage(chartBitmap, region);
                        }
                    }
                }
                else
                {
                    using (var bitmapGraphics = GenGraphics.FromImage(tileBitmap))
                    {
                        bitmapGraphics.DrawImage(chartBitmap, new Point2DF(0, 0));
                    }
                }
            }
            catch
            { }
            finally
            {
                // Drawing errors are swallowed above, so a tile can come back without the chart
                // drawn on it. The mutex is still released here in every case.
                _Mutex.ReleaseMutex();
            }

            // The source image is no longer needed once drawn; disposing it here covers both the
            // downloaded and the painted case.
            chartBitmap.Dispose();

            return tileBitmap;
        }

        internal static GenBitmap DownloadTileBitmap(ChartTileId chartTileId)
        {
            GenBitmap bitmap = null;
            try
            {
                string url = "";
                // Each handled source builds its own tile address from the key. Any source without
                // a case, including None, keeps the empty string and produces no download and a
                // null result.
                switch (chartTileId.Source)
                {
                    case ChartSource.VirtualEarth_Photo:
                        url = "http://tiles.virtualearth.net/tiles/a" + chartTileId.Key.VirtualEarthKeyString + "?g=117";
                        break;

                    case ChartSource.VirtualEarth_Map:
                        url = "http://tiles.virtualearth.net/tiles/r" + chartTileId.Key.VirtualEarthKeyString + "?g=117";
                        break;

                    case ChartSource.VirtualEarth_Hybrid:
                        url = "http://tiles.virtualearth.net/tiles/h" + chartTileId.Key.VirtualEarthKeyString + "?g=117";
                        break;

                    case ChartSource.YahooMaps_Photo:
                        url = "http://us.maps3.yimg.com/aerial.maps.yimg.com/ximg?v=1.7&t=p&" + chartTileId.Key.YahooKeyString;
                        break;

                    case ChartSource.Esri_Grey:
                        url = $"http://services.arcgisonline.com/ArcGIS/rest/services/Canvas/World_Light_Gray_Base/MapServer/tile/{chartTileId.Key.Level}/{chartTileId.Key.TileY}/{chartTileId.Key.TileX}.jpg";
                        break;

                }

                if (!string.IsNullOrEmpty(url))
                {
                    bitmap = Tools.DownloadImage(url);
                }

            }
            catch
            {
                // Any exception while building the address or downloading becomes null.
                bitmap = null;
            }
            return bitmap;
        }
    }
}
