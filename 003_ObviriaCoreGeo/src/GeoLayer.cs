using System.ComponentModel;

using Obviria.Core;

namespace Obviria.CoreGeo
{
    /// <summary>
    /// Base class for displaying one aspect of the geodata
    /// </summary>
    public class GeoLayer : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Starts false, so a new layer is skipped by drawing, hit-testing and mouse handling until
        /// it is made visible.
        /// </summary>
        private bool _Visible;

        public delegate void DirtyHandler(GeoLayer sender);
        public event DirtyHandler? Dirty;

        /// <summary>
        /// Defaults to threaded, but GeoView still builds synchronously while its DisableThreading
        /// is set.
        /// </summary>
        bool _Threaded = true;
        GeoSubLayers _GeoSubLayers = new GeoSubLayers();


        public event PropertyChangedEventHandler? PropertyChanged;

        ChartLayerPriority _Priority = ChartLayerPriority.Medium;
        public virtual ChartLayerPriority Priority
        {
            get { return _Priority; }
            set
            {
                _Priority = value;
            }
        }

        /// <summary>
        /// Indicates whether this layer WishesToBeThreaded when drawn
        /// Some layer may wish to be drawn by the GeoView class directly, if they find it easier (some layer, which can't be prepared in advance uses that)
        /// </summary>
        public bool Threaded { get => _Threaded; set => _Threaded = value; }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // Raises PropertyChanged only on an actual change; GeoLayerCollection relays it as
                // ItemVisibilityChanged.
                if (value != _Visible)
                {
                    _Visible = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Visible"));
                }
            }
        }


        /// <summary>
        /// The group name. Any layer with the same name will be grouped together
        /// </summary>
        /// <value>The group.</value>
        public virtual String? Group { get; set; }

        /// <summary>
        /// Gets the name of the layer
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; protected set; }


        /// <summary>
        /// The base returns null, which GeoView treats as nothing to draw or hit-test. For a
        /// threaded layer this is called from a worker thread.
        /// </summary>
        public virtual List<IShape> GetShapes(IGeoCanvas canvas)
        {
            return null;
        }

        /// <summary>
        /// GeoView reacts through the collection by resetting this layer's cached shapes and
        /// requesting a redraw.
        /// </summary>
        public void OnDirty()
        {
            if (Dirty != null)
                Dirty(this);
        }

        public virtual void OnMousePosition(Point2D mousePos, IGeoCanvas canvas, bool leftButton)
        { }

        /// <summary>
        /// Return true to stop GeoView offering the click to the remaining layers.
        /// </summary>
        public virtual bool OnMouseClick(Point2D mousePos, IGeoCanvas canvas, bool leftButton)
        {
            return false;
        }


        #region Hover navigation information

        /// <summary>
        /// GeoView draws the returned bitmap at the bottom-left of the canvas and disposes it right
        /// after, so a new bitmap is needed on each call.
        /// </summary>
        public virtual global::GenDrawing.GenBitmap? GetNavDataBitmap()
        {
            return null;
        }

        /// <summary>
        /// Return a description of the datas for that point
        /// </summary>
        public virtual List<TypedData>? GetDataAtCursor(LatLon latLon)
        {
            return null;
        }

        /// <summary>
        /// If a data matrix is used, its position on the geo canvas should be up to date, so we call GeoViewProjector.Modified 
        /// </summary>
        public virtual DataMatrix? GetDataMatrixForCursor()
        {
            return null;
        }

        #endregion


        #region Managing sublayers

        /// <summary>
        /// Adding a sublayer, overwriting a previous one if any
        /// </summary>
        public void AddSubLayer(string subLayerName, GeoSubLayers.State state)
        {
            _GeoSubLayers.Add(subLayerName, state);
        }

        /// <summary>
        /// Setting a sublayer state
        /// </summary>
        public void SetSubLayer(string subLayerName, GeoSubLayers.State state)
        {
            _GeoSubLayers.Set(subLayerName, state);
        }

        public GeoSubLayers.State GetSubLayerState(string subLayerName)
        {
            GeoSubLayers.State state = _GeoSubLayers.GetState(subLayerName);
            return state;
        }

        /// <summary>
        /// Undefined counts as not shown here, even though it means following the parent layer.
        /// </summary>
        public bool IsSublayerShown(string subLayerName)
        {
            GeoSubLayers.State state = _GeoSubLayers.GetState(subLayerName);
            return (state == GeoSubLayers.State.Shown);
        }

        #endregion

        #region Obsolete drawing methods
        
        /// <summary>
        /// Draws the legend if any, in the top left corner of the window. yPixel is a reference to the last drawn position.
        /// </summary>
        public virtual void DrawLegendTopLeft(global::GenDrawing.GenGraphics graphics, ref int yPixel)
        {
        }
        #endregion


        public virtual void Dispose()
        {
        }
    }
}
