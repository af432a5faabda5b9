/*
 * Caches the tile bitmaps visible in a GeoView and paints them onto a canvas-sized bitmap,
 * fetching each tile itself instead of through a single provider. Tiles are read from the local
 * disk cache. Otherwise they come from Azure through IChartTileAzureDAL when UseAzureAsSource is
 * set, or are generated with ChartTileGeneratorAndDownloaderTools and the optional land masker.
 * Every fetched tile is written to the disk cache if it is not already stored there. Initialize
 * must be called first, and the _TileCurrentlyDownloading flag keeps at most one asynchronous load
 * in flight.
 */
using GenDrawing;
using Ninject;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.BusinessObjects.Interfaces;
using Obviria.CoreGeo;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.Charting;

internal class Chart2 : IDisposable
{
    public ChartSource Source { get => _Source; set => _Source = value; }
    public bool ClipSea { get; set; }
    public bool UseAzureAsSource { get => _UseAzureAsSource; set => _UseAzureAsSource = value; }

    IChartTileAzureDAL _ChartTileAzureDAL;

    IChartLandMasker _ChartLandMasker;

    ChartTileDiskCache _ChartTileDiskCache;

    GeoView _GeoView;

    ChartSource _Source;

    LoadedTilesCache _LoadedTiles;

    /// <summary>
    /// Set while LoadOneTile is choosing or loading a tile and cleared on every exit path,
    /// including the completion handler; LoadAllTilesSynchronous throws while it is set.
    /// </summary>
    bool _TileCurrentlyDownloading;

    bool _UseAzureAsSource;

    /// <summary>
    /// chartLandMasker is marked [Optional] for Ninject, so it may be null when no binding exists;
    /// it is only passed on to GenerateTileBitmap.
    /// </summary>
    [Inject]
    public Chart2(ChartTileDiskCache chartTileDiskCache, IChartTileAzureDAL chartTileAzureDAL, [Optional] IChartLandMasker chartLandMasker)
    {
        _ChartTileDiskCache = chartTileDiskCache;
        _ChartLandMasker = chartLandMasker;
        _ChartTileAzureDAL = chartTileAzureDAL;
    }

    /// <summary>
    /// Creates a new, empty tile cache, so everything loads again after each call.
    /// </summary>
    public void Initialize(GeoView geoView, ChartSource source, bool useAzureAsSource = false)
    {
        _GeoView = geoView;
        _Source = source;
        _LoadedTiles = new LoadedTilesCache();
        _UseAzureAsSource = useAzureAsSource;
    }

    public GeoView GeoView { get => _GeoView; }

    internal List<VirtualEarthTileKey> GetTileKeys()
    {
        var boundingBox = _GeoView.BoundingBox;
        // The zoom is rounded up to a whole tile level: Level 7.5 requests level 8 tiles, which
        // are then drawn scaled down.
        int z = (int)Math.Ceiling(_GeoView.Level);

        var keys = VirtualEarthTileKey.GetTileKeysFromBoundingBox(boundingBox, z);
        return keys;
    }

    /// <summary>
    /// Drops, and disposes the bitmap of, every cached tile whose id matches none of the ids
    /// visible now by ==.
    /// </summary>
    private void CleanOutTiles()
    {
        var keys = new List<ChartTileId>();
        foreach (var key in GetTileKeys())
        {
            keys.Add(new ChartTileId { Key = key, Source = Source });
        }

        // Removal happens after the scan so that the cache's Tiles collection is not modified
        // while it is enumerated.
        List<LoadedTilesCache.TileBitmapWithId> lst = new List<LoadedTilesCache.TileBitmapWithId>();
        foreach (var bitId in _LoadedTiles.Tiles)
        {
            var inCacheChartTileId = bitId.ChartTileId;
            if (keys.Where(x => x == inCacheChartTileId).FirstOrDefault() == null)
            {
                lst.Add(bitId);
            }
        }

        while (lst.Count > 0)
        {
            var bit = lst[0];
            if (bit.Bitmap != null)
                bit.Bitmap.Dispose();
            lst.RemoveAt(0);

            _LoadedTiles.Remove(bit);
        }
    }


    public void LoadOneTile()
    {
        // A second call while a tile is loading returns at once; repeated calls load the visible
        // tiles one per call.
        if (!_TileCurrentlyDownloading)
        {
            _TileCurrentlyDownloading = true;
            var keys = new List<ChartTileId>();
            foreach (var key in GetTileKeys())
            {
                keys.Add(new ChartTileId { Key = key, Source = Source });
            }

            // Picks the first visible key that has no cache entry; if there is none, the flag is
            // cleared and the call ends.
            ChartTileId candidateForLoading = null;
            foreach (var key in keys)
            {
                if (_LoadedTiles.Get(key) == null)
                {
                    candidateForLoading = key;
                    break;
                }
            }

            if (candidateForLoading == null)
            {
                _TileCurrentlyDownloading = false;
                return;
            }

            //Check in disk cache
            GenBitmap genBitmap;
            // In Azure mode the disk cache is not read, so every missing tile goes to the network
            // path below.
            if (!UseAzureAsSource)
                genBitmap = _ChartTileDiskCache.LoadChartTile(candidateForLoading);
            else
                genBitmap = null;

            if (genBitmap != null)
            {
                _LoadedTiles.Add(genBitmap, candidateForLoading);
                _TileCurrentlyDownloading = false;
                return;
            }
            //If nothing was found on disk and there is no connection to Internet then loading is constratining
            if (!InternetConnectionChecker.IsConnectedToInternet)
            {
                // Offline with no disk copy, the tile is recorded with a null bitmap, which
                // drawing skips; it is removed once it leaves the view.
                _LoadedTiles.Add(null, candidateForLoading);
                _TileCurrentlyDownloading = false;
                return;
            }

            //Otherwise trying to load candidate from internet...
            var worker = new BackgroundWorker();
            //Download date inside background thread
            worker.DoWork += (sender, e) =>
            {
                GenBitmap bitmap;
                // _UseAzureAsSource is read on the worker thread when the work runs, not when the
                // worker is created; ClipSea is passed only to the Azure request, while the
                // generator uses the land masker.
                if (_UseAzureAsSource)
                    bitmap = _ChartTileAzureDAL.Get(candidateForLoading.Source, ClipSea, candidateForLoading.Key);
                else
                    bitmap = ChartTileGeneratorAndDownloaderTools.GenerateTileBitmap(candidateForLoading, _ChartLandMasker);
                var result = new LoadedTilesCache.TileBitmapWithId { ChartTileId = candidateForLoading, Bitmap = bitmap };
                e.Result = result;
            };

            //Notify GUI when download has finished
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // On error nothing is cached or saved, so the same tile becomes the candidate
                // again on a later call.
                if (e.Error != null)
                {
                    _TileCurrentlyDownloading = false;
                    return;
                }
                var result = (LoadedTilesCache.TileBitmapWithId)e.Result;
                _LoadedTiles.Add(result);
                // The tile is written to disk only if it is not already stored; Azure tiles are
                // saved too, although Azure mode itself skips disk reads.
                if (!_ChartTileDiskCache.IsInDiskCache(result.ChartTileId))
                    _ChartTileDiskCache.SaveChartTile(result.ChartTileId, result.Bitmap);
                _TileCurrentlyDownloading = false;
            };

            //Start background worker
            worker.RunWorkerAsync();
        }
    }

    public void LoadAllTilesSynchronous()
    {
        // Refused while an asynchronous load is running, since its completion handler would also
        // add to the cache.
        if (_TileCurrentlyDownloading)
        {
            throw new InvalidOperationException();
        }

        var keys = new List<ChartTileId>();
        foreach (var key in GetTileKeys())
        {
            keys.Add(new ChartTileId { Key = key, Source = Source });
        }


        foreach (var key in keys)
        {
            if (_LoadedTiles.Get(key) == null)
            {
                bool success = false;
                // Outside Azure mode the disk copy is tried first; success stops this key from
                // being fetched again.
                if (!UseAzureAsSource)
                {
                    var genBitmap = _ChartTileDiskCache.LoadChartTile(key);
                    if (genBitmap != null)
                    {
                        _LoadedTiles.Add(genBitmap, key);
                        success = true;
                    }
                }

                // Fetches from the same sources as the background worker, but on the calling
                // thread, then stores the result in memory and on disk.
                if (!success)
                {
                    GenBitmap genBitmap;
                    if (_UseAzureAsSource)
                        genBitmap = _ChartTileAzureDAL.Get(key.Source, ClipSea, key.Key);
                    else
                        genBitmap = ChartTileGeneratorAndDownloaderTools.GenerateTileBitmap(key, _ChartLandMasker);

                    var result = new LoadedTilesCache.TileBitmapWithId { ChartTileId = key, Bitmap = genBitmap };
                    _LoadedTiles.Add(result);
                    if (!_ChartTileDiskCache.IsInDiskCache(result.ChartTileId))
                        _ChartTileDiskCache.SaveChartTile(result.ChartTileId, result.Bitmap);
                }
            }
        }

    }


    public GenBitmap DrawLoadedTiles()
    {
        // Stale tiles are removed first so only tiles of the current view and zoom are drawn.
        CleanOutTiles();
        GenBitmap genBmp = GenBitmap.FromSize(_GeoView.CanvasSize, GenPixelFormat.RGB24);
        GenGraphics gr = GenGraphics.FromImage(genBmp);
        foreach (var bitId in _LoadedTiles.Tiles)
        {
            var chartTileId = bitId.ChartTileId;
            var topLeftPos = VirtualEarthTileKey.TileKeyToPos(chartTileId.Key);
            // The bottom-right corner is the top-left corner of the diagonal neighbour tile (TileX
            // + 1, TileY + 1) at the same level.
            var bottomRightPos =
                VirtualEarthTileKey.TileKeyToPos(
                    new ChartTileId
                    { Source = chartTileId.Source, Key = new VirtualEarthTileKey(chartTileId.Key.TileX + 1, chartTileId.Key.TileY + 1, chartTileId.Key.Level) }.Key);
            var boundingBox = BoundingBox.CreateFromRawPositions(topLeftPos, bottomRightPos);

            Rectangle2DF rect = new();
            _GeoView.PosToPixel(boundingBox, out rect);

            var topLeftXYF = _GeoView.PosToPixel(topLeftPos);
            // Corners are truncated to whole pixels, so 63.9 becomes 63.
            var topLeftXY = new Point2DF((float)(int)topLeftXYF.X, (float)(int)topLeftXYF.Y);

            var bottomRightXYF = _GeoView.PosToPixel(bottomRightPos);
            var bottomRightXY = new Point2DF((float)(int)bottomRightXYF.X, (float)(int)bottomRightXYF.Y);

            Rectangle2DF destMapRect;
            // At a whole zoom level the size is exact (corners 0 and 256 give 256); at a
            // fractional level half a pixel is added so scaled tiles overlap instead of leaving
            // seams.
            if (_GeoView.Level == (int)_GeoView.Level)
                destMapRect = new Rectangle2DF(topLeftXY.X, topLeftXY.Y, bottomRightXY.X - topLeftXY.X, bottomRightXY.Y - topLeftXY.Y);
            else
                destMapRect = new Rectangle2DF(topLeftXY.X, topLeftXY.Y, 0.5f + bottomRightXY.X - topLeftXY.X, 0.5f + bottomRightXY.Y - topLeftXY.Y);

            if (bitId.Bitmap != null)
                gr.DrawImage(bitId.Bitmap, destMapRect);
        }
        return genBmp;
    }

    /// <summary>
    /// After Dispose the cache is null, so no other member may be called afterwards.
    /// </summary>
    public void Dispose()
    {
        _GeoView = null;
        _LoadedTiles.Dispose();
        _LoadedTiles = null;
    }
}
