/*
 * Implements IGeoCanvas on top of a GeoViewProjector, adding antimeridian handling and a lazily
 * computed geographic bounding box of the canvas. Any projector change clears that box and raises
 * ViewModifiedAndNeedsRedraw. The Center and Level setters then move the center by one world width
 * when it lies outside the box's longitudes. The pixel and degree sizes derived from the projector
 * drive Scroll.
 */
using System;
using Obviria.Core;


namespace Obviria.CoreGeo
{
    public class LittleGeoView : IGeoCanvas
    {
        public event EventHandler ViewModifiedAndNeedsRedraw;
        protected BoundingBox _BB = BoundingBox.Empty;
        internal GeoViewProjector _Projector;

        /// <summary>
        /// The projector's constructor sets its own defaults, which are overridden here. The
        /// handler is attached last, so these initial settings raise no redraw event.
        /// </summary>
        public LittleGeoView()
        {
            _Projector = new GeoViewProjector();
            _Projector.Size = new Size2D(200, 200);
            _Projector.Center = new LatLon(46.59878010828916, -1.6227580701191189);
            _Projector.Level = 6.0;
            _Projector.Modified += ProjectorModified;
        }


        /// <summary>
        /// Clearing _BB makes the BoundingBox getter recompute from the new projection the next
        /// time it is read.
        /// </summary>
        void ProjectorModified(object sender, EventArgs e)
        {
            _BB = BoundingBox.Empty;
            RaiseViewModifiedAndNeedsRedraw();
        }

        protected void RaiseViewModifiedAndNeedsRedraw()
        {
            if (ViewModifiedAndNeedsRedraw != null) ViewModifiedAndNeedsRedraw(this, new EventArgs());
        }

        /// <summary>
        /// Positions are normalized to the longitude range of the current view, with the
        /// antimeridian variant used when the view box spans it, before projection.
        /// </summary>
        public Point2DF PosToPixel(LatLon position)
        {
            if (BoundingBox.IsAntimeridien)
                position = position.NormalizedAntimeridien;
            else
                position = position.Normalized;
            return _Projector.PosToPixel(position);
        }

        /// <summary>
        /// Returns the pixel rectangle of a geographic box. If either that box or the view crosses
        /// the antimeridian, it also returns, in secondaryPixelRectangle, the rectangle for the box
        /// shifted one world westward. Otherwise the secondary rectangle stays Empty.
        /// </summary>
        public Rectangle2DF PosToPixel(BoundingBox boundingBox, out Rectangle2DF secondaryPixelRectangle)
        {
            Rectangle2DF pixelRectangle;
            secondaryPixelRectangle = Rectangle2DF.Empty;
            if (boundingBox.IsAntimeridien || BoundingBox.IsAntimeridien)
            {
                BoundingBox shiftedPos = boundingBox.TranslateWorldLongitude(-1);
                Point2DF pp1 = PosToPixel(shiftedPos.TopLeft);
                Point2DF pp2 = PosToPixel(shiftedPos.BottomRight);
                // If both corners land on the same x even though the box has positive longitude
                // width, the box spans a whole world, so one full map width is added.
                if (pp2.X == pp1.X && shiftedPos.BottomRight.Longitude > shiftedPos.TopLeft.Longitude) pp2 = new Point2DF(pp2.X + (float)VirtualEarthTileSystem.MapSize(Level), pp2.Y);
                // A right edge left of the left edge means the box wraps. The pixel span from
                // longitude 0 to 90 times 4 gives one world width, which is added to unwrap it.
                if (pp2.X < pp1.X)
                {
                    Point2DF ppA = PosToPixel(LatLon.FromLatLonDegree(0, 0));
                    Point2DF ppB = PosToPixel(LatLon.FromLatLonDegree(0, 90));
                    float width2 = (ppB.X - ppA.X) * 4;
                    pp2.X = pp2.X + width2;
                }
                secondaryPixelRectangle = new Rectangle2DF(pp1.X, pp1.Y, pp2.X - pp1.X, pp2.Y - pp1.Y);
            }
            Point2DF p1 = PosToPixel(boundingBox.TopLeft);
            Point2DF p2 = PosToPixel(boundingBox.BottomRight);
            // Same whole-world and wrap corrections as for the shifted box above, applied to the
            // unshifted box.
            if (p2.X == p1.X && boundingBox.BottomRight.Longitude > boundingBox.TopLeft.Longitude) p2 = new Point2DF(p2.X + (float)VirtualEarthTileSystem.MapSize(Level), p2.Y);
            if (p2.X < p1.X)
            {
                Point2DF ppA = PosToPixel(LatLon.FromLatLonDegree(0, 0));
                Point2DF ppB = PosToPixel(LatLon.FromLatLonDegree(0, 90));
                float width2 = (ppB.X - ppA.X) * 4;
                p2.X = p2.X + width2;
            }
            pixelRectangle = new Rectangle2DF(p1.X, p1.Y, p2.X - p1.X, p2.Y - p1.Y);
            return pixelRectangle;

        }

        public LatLon PixelToPos(Point2DF pixel)
        {
            return _Projector.PixelToPos(pixel);

        }


        /// <summary>
        /// Setting Size on the projector already raises Modified, so this setter leads to
        /// ViewModifiedAndNeedsRedraw being raised twice.
        /// </summary>
        public Size2D CanvasSize
        {
            get { return _Projector.Size; }
            set
            {
                _Projector.Size = value;
                if (ViewModifiedAndNeedsRedraw != null) ViewModifiedAndNeedsRedraw(this, new EventArgs());
            }
        }

        /// <summary>
        /// The box is built from the geographic positions of pixel (0, 0) and the opposite corner
        /// (Width, Height). It is cached until the projector changes.
        /// </summary>
        public BoundingBox BoundingBox
        {
            get
            {
                if (_BB.IsEmpty)
                {
                    LatLon topLeft = PixelToPos(new Point2DF(0, 0));
                    LatLon bottomRight = PixelToPos(new Point2DF(CanvasSize.Width, CanvasSize.Height));
                    BoundingBox bb = BoundingBox.CreateFromPositionsAndCheck(topLeft, bottomRight);
                    _BB = bb;
                }
                return _BB;
            }
        }

        public float PixelSize
        {
            get
            {
                return (float)_Projector.GroundResolution;
            }
        }

        /// <summary>
        /// Converts the per-pixel ground resolution to degrees by dividing by 111120.
        /// </summary>
        public double PixelSizeDegree
        {
            get
            {
                return PixelSize / 111120;
            }
        }

        /// <summary>
        /// pt is a pixel displacement. Positive Y raises latitude and positive X lowers longitude.
        /// With 0.001 degrees per pixel, pt (10, -5) moves the center by -0.005 latitude and -0.01
        /// longitude.
        /// </summary>
        public void Scroll(Point2DF pt)
        {
            double tx = PixelSizeDegree;
            LatLon targetCenter = new LatLon(Center.Latitude + (double)(pt.Y * tx), Center.Longitude - (double)(pt.X * tx));
            Center = targetCenter;
        }

        public LatLon Center
        {
            get
            {
                return _Projector.Center;
            }
            set
            {
                _Projector.Center = value;
                CheckForAntimeridian();
            }
        }

        public double Level
        {
            get
            {
                return _Projector.Level;
            }
            set
            {
                _Projector.Level = value;
                CheckForAntimeridian();
            }
        }

        /// <summary>
        /// A center east of the box's right edge is moved one world west, and one west of the left
        /// edge is moved one world east. Setting the projector's Center clears _BB, so later reads
        /// see a fresh box.
        /// </summary>
        private void CheckForAntimeridian()
        {
            LatLon center = Center;
            if (center.Longitude > BoundingBox.RightDegree) _Projector.Center = center.TranslateWorldLongitude(-1);
            else if (center.Longitude < BoundingBox.LeftDegree) _Projector.Center = center.TranslateWorldLongitude(+1);
        }


    }
}
