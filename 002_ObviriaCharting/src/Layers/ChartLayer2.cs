/*
 * A chart layer that draws web-map tiles for the canvas through a TileDisplaySystem, which gets
 * its bitmaps from ChartTileUberProvider using the layer's Source and ClipSea. ObsoletDraw
 * rebuilds that system whenever it is handed a different GeoView. It then either loads every tile
 * at once, or disposes unused tiles and starts a single background load, and finally draws
 * whatever tiles are loaded so far. GetDataAtCursor reports the cursor position as text.
 */
using GenDrawing;
using Ninject;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obviria.BusinessObjects;
using Obviria.Charting;
using Obviria.Core;
using Obviria.CoreGeo;

namespace Obviria.Charting.Layers;

internal class ChartLayer2 : GeoLayer, IGeoLayerObsoletDrawing
{
	public ChartSource Source { get; set; }

    public bool ClipSea { get; set; }

    public bool DoAllInOneFrame { get; set; }

    /// <summary>
    /// BiasLevel is handed to TileDisplaySystem only when the system is built, so a change takes
    /// effect at the next GeoView change.
    /// </summary>
    public float BiasLevel
    {
        get { return _BiasLevel; }
        set { _BiasLevel = value; }
    }

    TileDisplaySystem<GenBitmap> _TileDisplaySystem;

    ChartTileUberProvider _ChartTileUberProvider;

	float _BiasLevel;

	GeoView _GeoView;

    /// <summary>
    /// Ensures at most one background LoadNext task runs at a time.
    /// </summary>
    bool _Loading;

    public ChartLayer2(ChartTileUberProvider chartTileUberProvider)
    {
        _ChartTileUberProvider = chartTileUberProvider;

        // A placeholder view: the first canvas passed to ObsoletDraw is a different object, so the
        // tile system is built on that first draw.
        _GeoView = new GeoView();
        Group = "Chart";
        Source = ChartSource.OpenStreetMap;
        Threaded = false;
        _BiasLevel = 0;
        ClipSea = true;
        Priority = ChartLayerPriority.Chart;
    }

    private GenBitmap CreateTileBitmap(VirtualEarthTileKey key)
    {
        return _ChartTileUberProvider.CreateTileBitmap(key, Source, ClipSea);
    }

    public void ObsoletDraw(IGeoCanvas canvas, GenGraphics graphics)
    {
        // Any exception in this method is caught and ignored, so a failed frame just stops drawing
        // at that point.
        try
        {
            GeoView geoView = canvas as GeoView;
            if (_GeoView != geoView)
            {
                _TileDisplaySystem = new TileDisplaySystem<GenBitmap>(geoView,
                    CreateTileBitmap, _BiasLevel);

                _GeoView = geoView;
            }

            if (DoAllInOneFrame)
                _TileDisplaySystem.LoadAll();
            else
            {
                _TileDisplaySystem.DisposeUnusedTiles();
                if (!_Loading)
                {
                    _Loading = true;
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // The finally clears _Loading even if LoadNext throws; in that case
                            // the exception leaves the task before OnDirty, so OnDirty is called
                            // only after a successful load.
                            _TileDisplaySystem.LoadNext();
                        }
                        finally
                        {
                            _Loading = false;
                        }
                        OnDirty();
                    });
                }
            }

            // Draws the tiles loaded so far without waiting for the background task.
            DrawLoadedTiles(graphics);
        }
        catch { }
    }

    public void DrawLoadedTiles(GenGraphics gr)
	{
        // Tiles are drawn from the lowest level up, so finer tiles land on top of coarser ones.
        foreach (var bitIdx in _TileDisplaySystem.GetTilesToDraw().OrderBy(key => key.Key.Level).ToList())
        {
            if (bitIdx.Data == null)
                continue;
            var key = bitIdx.Key;
            var topLeftPos = VirtualEarthTileKey.TileKeyToPos(key);
            var bottomRightPos =
                VirtualEarthTileKey.TileKeyToPos(
                    new ChartTileId
                    { Source = Source, Key = new VirtualEarthTileKey(key.TileX + 1, key.TileY + 1, key.Level) }.Key);
            var boundingBox = BoundingBox.CreateFromRawPositions(topLeftPos, bottomRightPos);

            Rectangle2DF rect = new();
            _GeoView.PosToPixel(boundingBox, out rect);

            var topLeftXYF = _GeoView.PosToPixel(topLeftPos);
            var topLeftXY = new Point2DF((float)(int)topLeftXYF.X, (float)(int)topLeftXYF.Y);

            var bottomRightXYF = _GeoView.PosToPixel(bottomRightPos);
            var bottomRightXY = new Point2DF((float)(int)bottomRightXYF.X, (float)(int)bottomRightXYF.Y);
            // When the right edge maps left of the left edge, the tile straddles the wrap of the
            // world width, so the left edge moves back by WholeDocumentWidth; with left 1000,
            // right 24 and width 1024, the left edge becomes -24 and the width 48.
            if (bottomRightXYF.X < topLeftXY.X)
                topLeftXY = new Point2DF(topLeftXY.X - (float)_GeoView.WholeDocumentWidth, topLeftXY.Y);
           
            Rectangle2DF destMapRect;
            // At a whole zoom level the truncated corners give the exact size; at a fractional
            // level half a pixel is added so neighbouring scaled tiles overlap.
            if (_GeoView.Level == (int)_GeoView.Level)
                destMapRect = new Rectangle2DF(topLeftXY.X, topLeftXY.Y, bottomRightXY.X - topLeftXY.X, bottomRightXY.Y - topLeftXY.Y);
            else
                destMapRect = new Rectangle2DF(topLeftXY.X, topLeftXY.Y, 0.5f + bottomRightXY.X - topLeftXY.X, 0.5f + bottomRightXY.Y - topLeftXY.Y);
            if(bitIdx.Data != null) 
                gr.DrawImage(bitIdx.Data, destMapRect);
        }
    }

    public override List<TypedData> GetDataAtCursor(LatLon latLon)
    {
        var lst = new List<TypedData>();

        // Latitude then longitude to three decimals, so 12.3456 and -4.5 give "12.346 -4.500",
        // using the current culture's decimal separator.
        var st = string.Format("{0:0.000} {1:0.000}", latLon.Latitude, latLon.Longitude);

        lst.Add(new TypedData("POS", st));

        return lst;
    }
}
