/*
 * A map layer that draws chart tiles for a GeoView, getting each bitmap from ChartTileUberProvider
 * with the layer's Source and ClipSea settings. ObsoletDraw recreates the TileDisplaySystem
 * whenever the canvas changes, drops unused tiles and starts at most one background load at a
 * time. It then paints the tiles that are already loaded. When a load finishes, OnDirty asks for a
 * repaint, and that next draw starts the following load.
 */
using GenDrawing;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.CoreGeo;

namespace Obviria.Charting.Layers
{
    internal class ChartLayer2 : GeoLayer, IGeoLayerObsoletDrawing
    {
        private TileDisplaySystem<GenBitmap> _TileDisplaySystem;
        private ChartTileUberProvider _ChartTileUberProvider;
        private float _BiasLevel;
        private GeoView _GeoView;
        /// <summary>
        /// Set before a background LoadNext task starts and cleared in finally, so a failing load
        /// does not block later loads.
        /// </summary>
        private bool _Loading;

        public ChartSource Source { get; set; }
        public bool ClipSea { get; set; }
        /// <summary>
        /// Always false, so ObsoletDraw always takes the incremental loading path.
        /// </summary>
        public bool DoAllInOneFrame { get { return false; } }
        /// <summary>
        /// The bias is read only when a TileDisplaySystem is created, so a new value takes effect
        /// only after the canvas changes.
        /// </summary>
        public float BiasLevel { set => _BiasLevel = value; }

        public ChartLayer2(ChartTileUberProvider chartTileUberProvider)
        {
            _ChartTileUberProvider = chartTileUberProvider;
            // This private view never matches a canvas passed to ObsoletDraw, so the first draw
            // always creates the TileDisplaySystem.
            _GeoView = new GeoView();
            Group = "Chart";
            Source = ChartSource.None;
            Threaded = false;
            _BiasLevel = 0f;
            ClipSea = true;
            Priority = ChartLayerPriority.DragonBoat;
        }

        private GenBitmap CreateTileBitmap(VirtualEarthTileKey key)
        {
            return _ChartTileUberProvider.CreateTileBitmap(key, this.Source, this.ClipSea);
        }

        public void ObsoletDraw(IGeoCanvas canvas, GenGraphics graphics)
        {
            try
            {
                Logger.Debug("ObsoletDraw");
                // A canvas that is not a GeoView becomes null here.
                GeoView geoView = canvas as GeoView;
                if (_GeoView != geoView)
                {
                    _TileDisplaySystem = new TileDisplaySystem<GenBitmap>(geoView, CreateTileBitmap, _BiasLevel);
                    _GeoView = geoView;
                }
                if (DoAllInOneFrame)
                {
                    _TileDisplaySystem.LoadAll();
                }
                else
                {
                    _TileDisplaySystem.DisposeUnusedTiles();

                    if (!_Loading)
                    {
                        _Loading = true;
                        // The load runs on a worker thread while this call goes on to draw the
                        // tiles loaded so far.
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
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
                DrawLoadedTiles(graphics);
            }
            catch
            {
            }
        }

        public void DrawLoadedTiles(GenGraphics gr)
        {
            // Tiles are drawn in ascending level order, so coarser tiles go first and finer tiles
            // are painted over them.
            foreach (TileDisplaySystem<GenBitmap>.IndexedTileData indexedGData in _TileDisplaySystem.GetTilesToDraw().OrderBy(key => key.Key.Level).ToList())
            {
                if (indexedGData.Data != null)
                {
                    VirtualEarthTileKey tileKey = indexedGData.Key;
                    LatLon tileTopLeft = VirtualEarthTileKey.TileKeyToPos(tileKey);
                    // The bottom-right corner is taken as the top-left corner of the diagonal
                    // neighbour (X+1, Y+1) at the same level.
                    LatLon tileBottomRight = VirtualEarthTileKey.TileKeyToPos(new ChartTileId() { Source = Source, Key = new VirtualEarthTileKey(tileKey.TileX + 1, tileKey.TileY + 1, tileKey.Level) }.Key);
                    BoundingBox tileBox = BoundingBox.CreateFromRawPositions(tileTopLeft, tileBottomRight);

                    Rectangle2DF spotBox = new Rectangle2DF();
                    _GeoView.PosToPixel(tileBox, ref spotBox);

                    Point2DF p1 = _GeoView.PosToPixel(tileTopLeft);
                    // Corners are truncated to whole pixels so that adjacent tiles share the same
                    // edge coordinates.
                    Point2DF p1int = new Point2DF((int)p1.X, (int)p1.Y);
                    Point2DF p2 = _GeoView.PosToPixel(tileBottomRight);
                    Point2DF p2int = new Point2DF((int)p2.X, (int)p2.Y);
                    Rectangle2DF tileToDrawRect;
                    // At a fractional level the rectangle grows by half a pixel to cover seams.
                    // For example, corners (10.7,20.2) and (266.4,276.9) truncate to (10,20) and
                    // (266,276), giving a width of 256.5 instead of 256.
                    if (_GeoView.Level == (int)_GeoView.Level)
                        tileToDrawRect = new Rectangle2DF(p1int.X, p1int.Y,
                                               p2int.X - p1int.X,
                                               p2int.Y - p1int.Y);
                    else
                        tileToDrawRect = new Rectangle2DF(p1int.X, p1int.Y,
                                                   0.5f + p2int.X - p1int.X,
                                                   0.5f + p2int.Y - p1int.Y);

                    if (indexedGData.Data != null)
                        gr.DrawImage(indexedGData.Data, tileToDrawRect);
                }
            }
        }

        /// <summary>
        /// Reports only the cursor position, tagged "POS", with three decimals each. For example,
        /// 48.12345 and -4.5 become "48.123 -4.500".
        /// </summary>
        public override List<TypedData> GetDataAtCursor(LatLon latLon)
        {
            List<TypedData> ret = new List<TypedData>();

            string s = string.Format("{0:0.000} {1:0.000}", latLon.Latitude, latLon.Longitude);

            ret.Add(new TypedData("POS", s));
            return ret;
        }
    }
}
