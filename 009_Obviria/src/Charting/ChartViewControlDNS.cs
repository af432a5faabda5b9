/*
 * Wraps a GeoView and paints it onto a SkiaSharp surface, turning pointer scroll and zoom gestures
 * into changes of the view's center and level. Every change marks the control dirty and raises
 * Dirty, and changes reported by the GeoView itself also raise ViewChanged. The host repaints by
 * calling PaintOnSurface, which clears the flag and needs a surface to be set.
 */
using GenDrawing;
using SkiaSharp;
using System;
using Obviria.Core;
using Obviria.CoreGeo;

namespace Obviria.Charting
{
    public class ChartViewControlDNS
    {
        public event EventHandler ViewChanged;
        public event EventHandler Dirty;

        private GeoView _GeoView;
        private bool _Dirty;
        private SKSurface _Surface;
        /// <summary>
        /// Stores the last speed-controlled zoom point, which every paint marks with a translucent
        /// red circle 20 pixels across.
        /// </summary>
        private Point2DF ZoomPos = Point2DF.Empty;

        public ChartViewControlDNS(SKSurface surface)
        {
            _Surface = surface;
            _GeoView = new GeoView();
            _GeoView.DisableThreading = false;
            _GeoView.ViewModifiedAndNeedsRedraw += GeoView_ViewModified;
        }

        public SKSurface Surface
        {
            set
            {
                _Surface = value;
            }
        }

        public void PaintOnSurface()
        {
            if (_Surface == null)
                throw new Exception();
            // The flag is cleared before drawing, so a SetDirty that arrives during the draw
            // leaves it set.
            _Dirty = false;
            try
            {
                using (var gr = new GenGraphics(_Surface, GeoView.CanvasSize, true))
                {
                    GeoView.Draw(gr);
                    gr.FillEllipse(new Rectangle2DF(ZoomPos.X - 10, ZoomPos.Y - 10, 20, 20), GenColor.FromArgb(100, GenColor.Red));
                }
            }
            catch { }
        }

        public GeoView GeoView { get { return _GeoView; } }

        public void SetSize(Size2D size)
        {
            GeoView.CanvasSize = size;
        }

        public void SetDirty()
        {
            _Dirty = true;
            if (Dirty != null)
                Dirty(this, new EventArgs());
        }

        private void GeoView_ViewModified(object sender, EventArgs e)
        {
            SetDirty();
            if (ViewChanged != null)
                ViewChanged(sender, e);
        }

        public void OnPointerScroll(Point2DF translationn)
        {
            GeoView.Scroll(translationn);
            SetDirty();
        }

        public void OnZoom(Point2D location, float zoomCoef)
        {
            // Zooming out stops once the level is 3 or lower. Zooming in is never blocked here.
            if (zoomCoef < 0 && GeoView.Level <= 3)
                return;
            Size2D canvasSize = GeoView.CanvasSize;
            LatLon center = GeoView.PixelToPos(location);
            // Offset of the pointer from the canvas center. For example, an 800x600 canvas with
            // the pointer at (500,200) gives (100,-100).
            Point2D delta = new Point2D(location.X - (canvasSize.Width / 2), location.Y - (canvasSize.Height / 2));
            Point2D turnBack = new Point2D(-delta.X, -delta.Y);
            GeoView.Scroll(turnBack);
            // Each call changes the level by a fixed quarter step, whatever the size of zoomCoef.
            GeoView.Level += zoomCoef > 0 ? 0.25 : -0.25;
            // The position under the pointer becomes the center, and the scroll by delta then
            // moves it back toward the pointer.
            GeoView.Center = center;
            if (zoomCoef > 0)
                GeoView.Scroll(new Point2DF(delta.X, delta.Y));
            else
                GeoView.Scroll(new Point2DF(delta.X, delta.Y));
            SetDirty();
        }

        public void OnZoomSpeedControl(Point2DF location, float zoomCoef)
        {
            if (zoomCoef < 0 && GeoView.Level <= 3)
                return;
            // Clamps each step to the range from -0.5 to 0.5 levels.
            if (zoomCoef < -0.5f)
                zoomCoef = -0.5f;
            if (zoomCoef > 0.5f)
                zoomCoef = 0.5f;
            ZoomPos = location;
            Size2D canvasSize = GeoView.CanvasSize;
            LatLon center = GeoView.PixelToPos(location);
            GeoView.Center = center;
            GeoView.Level += zoomCoef;
            // Continuing the 800x600 example with the pointer at (500,200): delta is (100,-100)
            // and turnBack is (300,400). Centering on the position at turnBack puts the zoomed
            // point back under the pointer.
            Point2DF delta = new Point2DF(location.X - (canvasSize.Width / 2f), location.Y - (canvasSize.Height / 2f));
            Point2DF turnBack = new Point2DF((canvasSize.Width / 2f) - delta.X, (canvasSize.Height / 2f) - delta.Y);
            LatLon newCenter = GeoView.PixelToPos(turnBack);
            GeoView.Center = newCenter;
            SetDirty();
        }
    }
}
