/*
 * Builds 256x256 chart tile bitmaps from a downloaded source tile, or from a plain white tile when
 * the source is None, and can clip the result to land with a land masker. GenerateTileBitmap
 * obtains the base tile and then, inside a process-wide mutex, draws it onto a fresh bitmap either
 * through the masker's land region or unclipped. DownloadTileBitmap picks a URL template for each
 * source and returns null for any source without a template and on any failure. ChartTileId pairs
 * a tile key with a source and compares by value.
 */
using GenDrawing;
using System;
using System.Threading;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.Charting
{
    internal static class ChartTileGeneratorAndDownloaderTools
    {
        /// <summary>
        /// Static and shared by every caller, so the land masking and drawing step runs for one
        /// tile at a time across all threads.
        /// </summary>
        static Mutex _Mutex = new Mutex();
        #region TileCreationAndDownload

        internal static GenBitmap GenerateTileBitmap(ChartTileId chartTileId, IChartLandMasker chartLandMasker)
        {
            // A None source yields an all-white base, which is only useful when a masker cuts it
            // to land, so that case throws without a masker.
            if (chartTileId.Source == ChartSource.None)
            {
                if (chartLandMasker == null)
                    throw new Exception("GenerateTileBitmap can't work with a chart source None (ie white land) if no chartlandmasker is specified");
            }

            GenBitmap ret = GenBitmap.FromSize(new Size2D(256, 256), true);
            GenBitmap baseSourceTile;

            if (chartTileId.Source != ChartSource.None)
            {
                // DownloadTileBitmap can return null. Nothing checks for null before drawing, and
                // any exception in the drawing block is swallowed, so the method still returns the
                // fresh bitmap.
                baseSourceTile = DownloadTileBitmap(chartTileId);
            }
            else
            {
                baseSourceTile = GenBitmap.FromSize(new Size2D(256, 256), true);
                using (var gr = GenGraphics.FromImage(baseSourceTile))
                {
                    // The fill runs from -1 to 258, one pixel past each edge of the 256-pixel
                    // tile, so the border pixels are covered too.
                    gr.FillRectangle(new Rectangle2DF(-1, -1, 258, 258), GenColor.White);
                }
            }

            // The masker receives the tile key at a 256-pixel tile size and returns the land
            // region in this tile's pixel coordinates.
            var vet = new VirtualEarthTile(chartTileId.Key, 256);
            // The wait sits before the try block and the release sits in finally, so an exception
            // while drawing never leaves the mutex held.
            _Mutex.WaitOne();
            try
            {
                if (chartLandMasker != null)
                {
                    using (GenRegion gtile = chartLandMasker.CreateLandRegion(vet, new Size2D(256, 256)))
                    {
                        using (GenGraphics gr = GenGraphics.FromImage(ret))
                        {
                            // Drawing through the region copies only the land pixels of the base
                            // tile. The sea part keeps whatever the fresh bitmap held when it was
                            // created.
                            gr.DrawImage(baseSourceTile, gtile);
                        }
                    }
                }
                else

                {
                    using (GenGraphics gr = GenGraphics.FromImage(ret))
                    {
                        gr.DrawImage(baseSourceTile, new Point2DF(0, 0));
                    }
                }
            }
            catch { }
            finally
            {
                _Mutex.ReleaseMutex();
            }
            // Only ret leaves the method, so the base tile is disposed here and the caller owns
            // the returned bitmap.
            baseSourceTile?.Dispose();
            return ret;
        }

        internal static GenBitmap DownloadTileBitmap(ChartTileId chartTileId)
        {
            GenBitmap ret = null;
            try
            {
                string url = "";
                // Any source without a case, None included, leaves the URL empty, so no request is
                // made and null is returned.
                switch (chartTileId.Source)
                {
                    case ChartSource.MapBoxAerial:
                        // The three cases that follow differ only in the single letter placed
                        // before the key string.
                        url = "http://tiles.virtualearth.net/tiles/a" + chartTileId.Key.VirtualEarthKeyString + "?g=117";
                        break;
                    case ChartSource.MapBoxRoads:
                        url = "http://tiles.virtualearth.net/tiles/r" + chartTileId.Key.VirtualEarthKeyString + "?g=117";
                        break;
                    case ChartSource.MapBoxHybrid:
                        url = "http://tiles.virtualearth.net/tiles/h" + chartTileId.Key.VirtualEarthKeyString + "?g=117";
                        break;
                    case ChartSource.YahooAerial:
                        url = "http://us.maps3.yimg.com/aerial.maps.yimg.com/ximg?v=1.7&t=p&" + chartTileId.Key.YahooKeyString;
                        break;
                    case ChartSource.ESRI_LightWorldChart:
                        // This template orders the path as level, then TileY, then TileX.
                        url = $"http://services.arcgisonline.com/ArcGIS/rest/services/Canvas/World_Light_Gray_Base/MapServer/tile/{chartTileId.Key.Level}/{chartTileId.Key.TileY}/{chartTileId.Key.TileX}.jpg";
                        break;
                }

                if (!string.IsNullOrEmpty(url))
                    ret = Tools.DownloadImage(url);
            }
            catch
            {
                ret = null;
            }
            return ret;
        }

        #endregion
    }

    #region ChartTileId
    /// <summary>
    /// Identifies a tile by its key and its chart source. The fields are public and mutable, so an
    /// id should not change while it is used as a dictionary key.
    /// </summary>
    internal class ChartTileId : IEquatable<ChartTileId>
    {
        public VirtualEarthTileKey Key;
        public ChartSource Source;

        public bool Equals(ChartTileId other)
        {
            if (other == null)
                return false;
            // If the same object, done, return true.
            if (ReferenceEquals(this, other))
                return true;
            // Equality compares level, X, Y and source field by field, not the key object's
            // reference.
            return ((this.Key.Level == other.Key.Level) &&
                    (this.Key.TileX == other.Key.TileX) &&
                    (this.Key.TileY == other.Key.TileY) &&
                    (this.Source == other.Source));
        }

        public override int GetHashCode()
        {
            // The hash is the sum of the coordinates plus a source term. For example, level 5, X
            // 10, Y 20 with source value 2 gives 5+10+20+2000+2000 = 4035. Swapping X and Y gives
            // the same hash, but equal ids always hash equally.
            return this.Key.Level + this.Key.TileX + this.Key.TileY + 1000 * (int)Source + 2000;
        }

        public override bool Equals(Object obj)
        {
            // Any object that is not a ChartTileId casts to null and compares unequal.
            return Equals(obj as ChartTileId);
        }

    }
    #endregion
}
