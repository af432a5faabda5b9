/*
 * Converts between geographic positions and pixels of a viewport. It uses the Virtual Earth tile
 * system's world pixel grid at a given zoom level, with the viewport centered on a LatLon. Setting
 * Center, Size or Level clears the cached viewport rectangle and raises Modified. PixelsInDocument
 * then recomputes that rectangle on the next use. PosToPixel and PixelToPos shift between world
 * pixels and viewport pixels by the rectangle's top-left corner.
 */
using System;
using Obviria.Core;

namespace Obviria.CoreGeo
{
    /// <summary>
    /// 
    /// docs tiles :
    /// 
    /// http://msdn.microsoft.com/en-us/library/bb259689.aspx
    /// http://msdn.microsoft.com/en-us/library/bb259689.aspx#tilegrid
    /// </summary>
    class GeoViewProjector
    {

        // Events.
        public event EventHandler Modified;

        /// <summary>
        /// The public fields bypass the property setters. Writing them directly neither clears the
        /// cached rectangle nor raises Modified.
        /// </summary>
        public Size2D _ClientSize;
        public LatLon _Center;
        public double _Level;

        /// <summary>
        /// Nothing is subscribed yet during construction, so these three assignments raise no
        /// event.
        /// </summary>
        public GeoViewProjector()
        {
            Center = new LatLon(43.440000, -1.590000);
            Size = new Size2D(512, 512);
            Level = 2;
        }

        public LatLon Center
        {
            get { return _Center; }
            set
            {
                _Center = value;
                _PixelsInDocumentStoredForPerformance = Rectangle2DF.Empty;
                if (Modified != null) Modified(this, new EventArgs());
            }
        }

        public Size2D Size
        {
            get { return _ClientSize; }
            set
            {
                _ClientSize = value;
                _PixelsInDocumentStoredForPerformance = Rectangle2DF.Empty;
                if (Modified != null) Modified(this, new EventArgs());
            }
        }

        public double Level
        {
            get { return _Level; }
            set
            {
                _Level = value;
                _PixelsInDocumentStoredForPerformance = Rectangle2DF.Empty;
                if (Modified != null) Modified(this, new EventArgs());
            }
        }

        /// <summary>
        /// The position is projected to world pixels at the current level, then made
        /// viewport-relative. For example, world pixel (1000, 800) with a top-left of (744, 544)
        /// becomes (256, 256).
        /// </summary>
        public Point2DF PosToPixel(LatLon pos)
        {
            float pixX, pixY;
            VirtualEarthTileSystem.LatLongToPixelXY(pos.Latitude, pos.Longitude, Level, out pixX, out pixY);
            Point2DF topLeft = this.PixelsInDocument.Location;
            return new Point2DF(pixX - topLeft.X, pixY - topLeft.Y);
        }

        /// <summary>
        /// Inverse of PosToPixel: the viewport pixel is offset by the rectangle's top-left back
        /// into world pixels, then unprojected at the current level.
        /// </summary>
        public LatLon PixelToPos(Point2DF pt)
        {
            Rectangle2DF pid = PixelsInDocument;
            float pixX = pt.X + PixelsInDocument.Location.X;
            float pixY = pt.Y + PixelsInDocument.Location.Y;
            double lat, lon;
            VirtualEarthTileSystem.PixelXYToLatLong(pixX, pixY, Level, out lat, out lon);
            return new LatLon(lat, lon);
        }

        /// <summary>
        /// Ground resolution is evaluated at the center's latitude, so it describes pixels at the
        /// middle of the view.
        /// </summary>
        public double GroundResolution
        {
            get
            {
                return VirtualEarthTileSystem.GroundResolution(Center.Latitude, Level);
            }
        }

        Rectangle2DF _PixelsInDocumentStoredForPerformance = Rectangle2DF.Empty;

        /// <summary>
        /// The rectangle is the viewport expressed in world pixels around the projected center.
        /// Center pixel (1000, 800) with a 512×512 size gives top-left (744, 544) and size 512×512.
        /// It is rebuilt only while the cache is Empty.
        /// </summary>
        public Rectangle2DF PixelsInDocument
        {
            get
            {

                if (_PixelsInDocumentStoredForPerformance.IsEmpty)
                {
                    float centerX;
                    float centerY;
                    VirtualEarthTileSystem.LatLongToPixelXY(Center.Latitude, Center.Longitude, Level, out centerX, out centerY);
                    Point2DF centerPix = new Point2DF(centerX, centerY);
                    Point2DF topLeft = centerPix;
                    topLeft.X -= Size.Width / 2;
                    topLeft.Y -= Size.Height / 2;
                    Point2DF bottomRight = centerPix;
                    bottomRight.X += Size.Width / 2;
                    bottomRight.Y += Size.Height / 2;
                    Size2DF rectSize = new Size2DF(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
                    _PixelsInDocumentStoredForPerformance = new Rectangle2DF(topLeft, rectSize);
                }
                return _PixelsInDocumentStoredForPerformance;
            }
        }
    }


}
