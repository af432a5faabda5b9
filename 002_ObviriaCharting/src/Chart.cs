/*
 * Keeps a cache of map tile bitmaps for the area a GeoView shows and paints them onto one
 * canvas-sized bitmap. Initialize must run before anything else, because it sets the view and
 * creates the cache that every other method uses. GetTileKeys turns the view's bounding box into
 * the visible tile keys. LoadOneTile or LoadAllTilesSynchronous fill the cache through
 * ChartTileUberProvider, and DrawLoadedTiles first drops tiles that are no longer visible, then
 * draws the rest. The _TileCurrentlyDownloading flag is shared by the loaders so that at most one
 * asynchronous load runs at a time.
 */
using GenDrawing;
using Ninject;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obviria.BusinessObjects;
using Obviria.BusinessObjects.Interfaces;
using Obviria.CoreGeo;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.Charting;

internal class Chart:IDisposable
{
    public ChartSource Source { get => _Source; set => _Source = value; }
    public bool ClipSea { get; set; }
    public bool UseAzureAsSource { get => _UseAzureAsSource; set => _UseAzureAsSource = value; }

    GeoView _GeoView;

    ChartSource _Source;

    LoadedTilesCache _LoadedTiles;

    /// <summary>
    /// Set while LoadOneTile is choosing or loading a tile, and cleared on every exit path,
    /// including the worker's completion handler; LoadAllTilesSynchronous refuses to run while it
    /// is set.
    /// </summary>
    bool _TileCurrentlyDownloading;

    bool _UseAzureAsSource;

    ChartTileUberProvider _ChartTileUberProvider;



    /// <summary>
    /// Ninject supplies the provider, but the chart has no view or cache until Initialize is
    /// called.
    /// </summary>
    [Inject]
    public Chart(ChartTileUberProvider chartTileUberProvider)
    {
        _ChartTileUberProvider = chartTileUberProvider;
    }

    /// <summary>
    /// Starts with an empty cache, so tiles load from scratch after each call.
    /// </summary>
    public void Initialize(GeoView geoView, ChartSource source, bool useAzureAsSource = false)
    {
        _GeoView = geoView;
        _Source = source;
        _LoadedTiles = new LoadedTilesCache();
        _UseAzureAsSource = useAzureAsSource;
    }

    public GeoView GeoView { get => _GeoView;}

    internal List<VirtualEarthTileKey> GetTileKeys()
    {
        var boundingBox = _GeoView.BoundingBox;
        // Tiles come from the next whole zoom level up: Level 5.3 gives z = 6, and Level 5.0 stays
        // 5, so at fractional zoom the tiles are drawn scaled down.
        int z = (int)Math.Ceiling(_GeoView.Level);

        var keys = VirtualEarthTileKey.GetTileKeysFromBoundingBox(boundingBox, z);
        return keys;
    }

    /// <summary>
    /// Removes from the cache, and disposes, every tile whose id matches none of the currently
    /// visible ids by ==, so the cache follows the view.
    /// </summary>
    private void CleanOutTiles()
    {
        var keys = new List<ChartTileId>();
        foreach (var key in GetTileKeys())
        {
            keys.Add(new ChartTileId { Key = key, Source = Source });
        }

        // Candidates are gathered first and removed afterwards so that the cache's Tiles
        // collection is not changed while it is being enumerated.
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
        // If a load is already in progress the call does nothing; each call loads at most one
        // tile, so callers call repeatedly.
        if (!_TileCurrentlyDownloading)
        {
            _TileCurrentlyDownloading = true;
            var keys = new List<ChartTileId>();
            foreach (var key in GetTileKeys())
            {
                keys.Add(new ChartTileId { Key = key, Source = Source });
            }

            // The first visible key with no cache entry is picked; if every key already has an
            // entry, the flag is cleared and nothing is loaded.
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
            var genBitmap = _ChartTileUberProvider.TryGetFromDiskCache(candidateForLoading.Key, candidateForLoading.Source, ClipSea);
            if (genBitmap != null)
            {
                _LoadedTiles.Add(genBitmap, candidateForLoading);
                _TileCurrentlyDownloading = false;
                return;
            }
            //If nothing was found on disk and there is no connection to Internet then loading is constratining
            if (!InternetConnectionChecker.IsConnectedToInternet)
            {
                // With no disk copy and no connection, the tile is recorded with a null bitmap,
                // which DrawLoadedTiles skips; CleanOutTiles removes it once it leaves the view.
                _LoadedTiles.Add(null, candidateForLoading);
                _TileCurrentlyDownloading = false;
                return;
            }

            //Otherwise trying to load candidate from internet...
            var worker = new BackgroundWorker();
            //Download date inside background thread
            worker.DoWork += (sender, e) =>
            {
                // Runs on a background thread; candidateForLoading is captured by the closure, so
                // the result stays paired with the key chosen in this call even if the view
                // changes meanwhile.
                GenBitmap bitmap = _ChartTileUberProvider.CreateTileBitmap(candidateForLoading.Key, candidateForLoading.Source, ClipSea);
                var result = new LoadedTilesCache.TileBitmapWithId { ChartTileId = candidateForLoading, Bitmap = bitmap };
                e.Result = result;
            };

            //Notify GUI when download has finished
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // On error nothing is cached, so a later call picks the same tile again; the flag
                // is cleared either way so loading can continue.
                if (e.Error == null)
                {
                    var result = (LoadedTilesCache.TileBitmapWithId)e.Result;
                    _LoadedTiles.Add(result);
                }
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
                // Each missing tile is created on the calling thread, one after another, so the
                // call blocks until all visible tiles are in the cache.
                GenBitmap genBitmap =
                _ChartTileUberProvider.CreateTileBitmap(key.Key, key.Source, ClipSea);
                _LoadedTiles.Add(genBitmap, key);
            }
        }

    }


    public GenBitmap DrawLoadedTiles()
    {
        // Stale tiles are removed before drawing so that only tiles of the current view and zoom
        // are painted.
        CleanOutTiles();
        GenBitmap genBmp = GenBitmap.FromSize(_GeoView.CanvasSize, GenPixelFormat.RGB24);
        GenGraphics gr = GenGraphics.FromImage(genBmp);
        foreach (var bitId in _LoadedTiles.Tiles)
        {
            var chartTileId = bitId.ChartTileId;
            var topLeftPos = VirtualEarthTileKey.TileKeyToPos(chartTileId.Key);
            // The bottom-right corner is the top-left corner of the diagonal neighbour at the same
            // level (TileX + 1, TileY + 1).
            var bottomRightPos =
                VirtualEarthTileKey.TileKeyToPos(
                    new ChartTileId
                    { Source = chartTileId.Source, Key = new VirtualEarthTileKey(chartTileId.Key.TileX + 1, chartTileId.Key.TileY + 1, chartTileId.Key.Level) }.Key);
            var boundingBox = BoundingBox.CreateFromRawPositions(topLeftPos, bottomRightPos);

            Rectangle2DF rect = new();
            _GeoView.PosToPixel(boundingBox, out rect);

            var topLeftXYF = _GeoView.PosToPixel(topLeftPos);
            // Pixel positions are truncated to whole pixels, so 100.7 becomes 100.
            var topLeftXY = new Point2DF((float)(int)topLeftXYF.X, (float)(int)topLeftXYF.Y);

            var bottomRightXYF = _GeoView.PosToPixel(bottomRightPos);
            var bottomRightXY = new Point2DF((float)(int)bottomRightXYF.X, (float)(int)bottomRightXYF.Y);

            Rectangle2DF destMapRect;
            // At a whole zoom level the rectangle spans the truncated corners exactly (100 to 356
            // gives width 256); at a fractional level half a pixel is added to width and height so
            // scaled neighbours overlap and leave no gap.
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
    /// After Dispose the cache is null, so no other member may be called.
    /// </summary>
    public void Dispose()
    {
        _GeoView = null;
        _LoadedTiles.Dispose();
        _LoadedTiles = null;
    }
}
