using Obviria.Core;

namespace Obviria.CoreGeo
{
    /// <summary>
    /// class used to haandle the current projection corresponding to the geographic view
    /// 
    /// We'll be using the Virtual Earth coordinate/pixel mecanism as the base of all computations.
    /// 
    /// GeoViewProjector provides the following tools:
    /// - The mouse position as a virtual earth "pixel", using PixelToPos()
    /// - The "pixel" based on lat/long, using PosToPixel()
    /// </summary>
    class GeoViewProjector
    {
        /// <summary>
        /// Event is triggered whenever a view is scrolled, zoomed, etc
        /// </summary>
        public event System.EventHandler Modified = default!;

        /// <summary>
        /// Writing these fields directly bypasses the property setters, so neither the cached
        /// rectangle is reset nor Modified raised.
        /// </summary>
        public LatLon _Center;      ///< Center position
        public Size2D _ClientSize;   ///< Size of the window
        public double _Level;       ///< Level of the view

        /// <summary>
        /// Cached visible pixel rectangle; Empty marks it stale, and the Center, Size and Level
        /// setters all reset it.
        /// </summary>
        Rectangle2DF _PixelsInDocumentStoredForPerformance = Rectangle2DF.Empty;

        #region Constructor

        public GeoViewProjector()
        {
            Center = new LatLon(43.44, -1.59);
            Size = new Size2D(512, 512);
            Level = 2;
        }
        #endregion

        public LatLon Center
        {
            get { return _Center; }
            set
            {
                _Center = value;
                _PixelsInDocumentStoredForPerformance = Rectangle2DF.Empty;
                if (Modified != null)
                    Modified(this, EventArgs.Empty);
            }
        }

        public Size2D Size
        {
            get { return _ClientSize; }
            set
            {
                _ClientSize = value;
                _PixelsInDocumentStoredForPerformance = Rectangle2DF.Empty;
                if (Modified != null)
                    Modified(this, EventArgs.Empty);
            }
        }

        public double Level
        {
            get { return _Level; }
            set
            {
                _Level = value;
                _PixelsInDocumentStoredForPerformance = Rectangle2DF.Empty;
                if (Modified != null)
                    Modified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Subtracts the top-left corner of the visible area, so the center position maps to half
        /// the client size, e.g. (256,256) for 512x512.
        /// </summary>
        public Point2DF PosToPixel(LatLon pos)
        {
            float xPix, yPix;
            VirtualEarthTileSystem.LatLongToPixelXY(pos.Latitude, pos.Longitude, Level, out xPix, out yPix);

            Point2DF xy = PixelsInDocument.Location;
            return new Point2DF(xPix - xy.X, yPix - xy.Y);
        }

        /// <summary>
        /// Inverse of PosToPixel for the same Center, Size and Level.
        /// </summary>
        public LatLon PixelToPos(Point2DF pt)
        {
            float pixelX = pt.X + PixelsInDocument.Location.X;
            float pixelY = pt.Y + PixelsInDocument.Location.Y;
            double latitude;
            double longitude;
            VirtualEarthTileSystem.PixelXYToLatLong(pixelX, pixelY, Level, out latitude, out longitude);

            return new LatLon(latitude, longitude);
        }

        /// <summary>
        /// Gets the graund resolution
        /// </summary>
        /// <value>The graund resolution.</value>
        public double GroundResolution
        {
            // Taken at the center latitude only; other latitudes in the view have a different
            // resolution.
            get { return VirtualEarthTileSystem.GroundResolution(Center.Latitude, Level); }
        }

        /// <summary>
        /// Gets the visible pixel space, in the Virtual Earth we are.
        /// </summary>
        /// <value>The pixels in virtual earth texture.</value>
        public Rectangle2DF PixelsInDocument
        {
            get
            {
                if (_PixelsInDocumentStoredForPerformance.IsEmpty)
                {
                    float xCenter, yCenter;
                    VirtualEarthTileSystem.LatLongToPixelXY(Center.Latitude, Center.Longitude, Level, out xCenter, out yCenter);
                    Point2DF pCenter = new Point2DF(xCenter, yCenter);

                    // Corners are the center minus and plus half the client size, e.g. center
                    // (1000,800) at 512x512 gives (744,544) to (1256,1056).
                    Point2DF p1 = pCenter;
                    p1.X -= Size.Width / 2f;
                    p1.Y -= Size.Height / 2f;

                    Point2DF p2 = pCenter;
                    p2.X += Size.Width / 2f;
                    p2.Y += Size.Height / 2f;

                    _PixelsInDocumentStoredForPerformance = new Rectangle2DF(p1, new Size2DF(p2.X - p1.X, p2.Y - p1.Y));
                }

                return _PixelsInDocumentStoredForPerformance;
            }
        }
    }
}
