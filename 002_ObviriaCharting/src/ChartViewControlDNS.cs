/*
 * Turns pointer, click and zoom input into changes on one GeoView and paints that view, either
 * into an extracted bitmap or directly onto a SkiaSharp surface. The pointer handlers and the
 * immediate zoom methods finish by setting the dirty flag and raising Dirty. View changes reported
 * by the GeoView do the same and also raise ViewChanged, so a host repaints whenever the flag is
 * set. Animated zooms store a ChartAnimation that PaintOnSurface advances once per paint, so they
 * only progress while the host keeps painting.
 */
using GenDrawing;
using Obviria.Core;
using Obviria.CoreGeo;
using System;
using Obviria.BusinessObjects;
using Obviria.CoreUnits;
using Obviria.DAL;
using SkiaSharp;
using System.Data.Common;

namespace Obviria.Charting
{
    public class ChartViewControlDNS
    {
        GeoView _GeoView;
        /// <summary>
        /// Cleared at the start of each paint, so a change raised during painting leaves it set for
        /// the next frame.
        /// </summary>
        bool _Dirty;

        public event EventHandler<LatLon> MouseMove;
        public event EventHandler<LatLon> MouseLeftClick;
        public event EventHandler<LatLon> MouseRightClick;
        public event EventHandler ViewChanged;
        public event EventHandler Dirty;


        SKSurface _Surface;
        /// <summary>
        /// The running zoom animation, or null. PaintOnSurface drops it after the frame in which it
        /// reports finished.
        /// </summary>
        ChartAnimation _Animation;
        /// <summary>
        /// Floor for zooming out: zoom-out calls stop at this level, and animation targets are
        /// clamped up to it.
        /// </summary>
        const int MIN_LEVEL = 3;

        public ChartViewControlDNS() : this(null)
        {
        }

        /// <summary>
        /// The last pointer position passed to OnZoomSpeedControl. A translucent red circle of 20
        /// pixels is drawn centered on it.
        /// </summary>
        Point2DF ZoomPos = Point2DF.Empty;

        public ChartViewControlDNS(SKSurface surface)
        {
            _Surface = surface;
            _GeoView = new GeoView();
            _GeoView.DisableThreading = false;
            // Every redraw request from the view marks this control dirty and is forwarded as
            // ViewChanged with the view as sender.
            _GeoView.ViewModifiedAndNeedsRedraw += GeoView_ViewModified;
        }

        public GenBitmap ProduceBitmapOnPaint()
        {
            GenBitmap bitmap = null;

            Console.WriteLine("DRAW");

            _Dirty = false;
            GenGraphics canvas = null;
            try
            {
                // On a PC the canvas is a GenGraphics built from the canvas size; other platforms
                // get a hardware-accelerated OpenGL one.
                if (PlateformTools.IsPC())
                {
                    canvas = new GenGraphics(GeoView.CanvasSize, true, true);
                }
                else
                {
                    canvas = GenGraphics.CreateHardwareAcceleratedOpenGL(GeoView.CanvasSize);
                }
                GeoView.Draw(canvas);

                bitmap = canvas.ExtractBitmap();
                canvas.FillEllipse(new Rectangle2DF(ZoomPos.X - 10, ZoomPos.Y - 10, 20, 20), GenColor.FromArgb((byte)100, GenColor.Red));
            }
            catch
            {
                // Any drawing failure yields null, and the finally block still disposes the
                // canvas.
                bitmap = null;
            }
            finally
            {
                if (canvas != null)
                    canvas.Dispose();
            }
            return bitmap;
        }

        public SKSurface Surface { get => _Surface; set => _Surface = value; }

        public void PaintOnSurface()
        {
            // A missing surface is the only error that escapes; later failures are swallowed.
            if (_Surface == null)
                throw new Exception();

            _Dirty = false;
            try
            {
                // The animation step is applied before drawing so the frame shows its center and
                // level. The final step is still drawn once before the animation is dropped.
                if (_Animation != null)
                {
                    this.GeoView.Center = _Animation.CurrentPosition;
                    this.GeoView.Level = _Animation.CurrentLevel;
                    if (_Animation.IsFinished)
                        _Animation = null;
                }

                using (var canvas = new GenGraphics(_Surface, _GeoView.CanvasSize))
                {
                    GeoView.Draw(canvas);
                    canvas.FillEllipse(new Rectangle2DF(ZoomPos.X - 10, ZoomPos.Y - 10, 20, 20), GenColor.FromArgb((byte)100, GenColor.Red));
                }
            }
            catch { }
        }

        public bool IsDirty => _Dirty;

        public GeoView GeoView => _GeoView;
        public void SetSize(Size2D size)
        {
            GeoView.CanvasSize = size;
        }

        public void SetDirty()
        {
            _Dirty = true;
            Dirty?.Invoke(this, new EventArgs());
        }

        private void GeoView_ViewModified(object sender, EventArgs e)
        {
            SetDirty();
            ViewChanged?.Invoke(sender, e);
        }

        public void OnClick(Point2D location, bool leftButton, bool rightButton)
        {
            // A click that ends a drag is ignored. Otherwise the view gets the click first, and
            // the map position is raised only when OnMouseClick returns false.
            if (!GeoView.HasJustScrolled)
            {
                var modelTarget = GeoView.OnMouseClick(location, leftButton);
                if (!modelTarget)
                {
                    LatLon pos = GeoView.PixelToPos(location);
                    if (leftButton)
                    {
                        if (MouseLeftClick != null)
                            MouseLeftClick(this, pos);
                    }
                    if (rightButton)
                    {
                        if (MouseRightClick != null)
                            MouseRightClick(this, pos);
                    }
                }
            }
            // Hover state is reset after every click, handled or not.
            GeoView.OnMousePosition(Point2D.Empty, false);
            SetDirty();
        }
        public void OnPointerLeave()
        {
            GeoView.OnMousePosition(Point2D.Empty, false);
            SetDirty();
        }
        public void OnPointerMove(Point2D location, bool leftButton)
        {
            if (GeoView != null)
                GeoView.OnMousePosition(location, leftButton);
            //Calculate Position and pop it as event
            if (!GeoView.HasJustScrolled)
            {
                // Skipped right after a scroll, so dragging the map raises no MouseMove positions.
                LatLon pos = GeoView.PixelToPos(location);
                if (MouseMove != null)
                    MouseMove(this, pos);
            }
            SetDirty();
        }
        public void OnPointerScroll(Point2DF translationn)
        {
            GeoView.Scroll(translationn);
            SetDirty();
        }

        public void OnZoomAnimate(LatLon position, float deltaLevel, float durationMs = -1.0f, bool easeInOut = true)
        {
            var currentLevel = GeoView.Level;

            // While an animation runs, the delta stacks on its target: animating to level 7 with a
            // delta of +1 aims at 8.
            if (_Animation != null && !_Animation.IsFinished)
            {
                currentLevel = _Animation.EndLevel;
            }

            var endLevel = currentLevel + deltaLevel;
            // For example, level 5 with a delta of -3 gives 2, which is clamped to 3.
            if (endLevel <= MIN_LEVEL)
                endLevel = MIN_LEVEL;

            // Compared with the view's present level, not the stacked one; an equal target starts
            // nothing.
            if (endLevel == GeoView.Level)
                return;

            _Animation = new ChartAnimation(GeoView, position, endLevel, durationMs);
            _Animation.IsEaseInOut = easeInOut;
        }

        public void OnZoom(Point2D location, float zoomCoef)
        {
            // Zoom-out stops at the minimum level; zoom-in has no upper bound here.
            if (zoomCoef < 0)
            {
                if (GeoView.Level <= MIN_LEVEL)
                    return;
            }

            var clientArea = this.GeoView.CanvasSize;
            var position = this.GeoView.PixelToPos(location);

            // The pointer's offset from the canvas center. The view is scrolled by its opposite,
            // the level is stepped, the pointed position becomes the center, and the view is
            // scrolled back by the offset. This puts the pointed position under the pointer again.
            var centerDelta = new Point2D(location.X - clientArea.Width / 2, location.Y - clientArea.Height / 2);
            var centerDelta_P0 = new Point2D(-centerDelta.X, -centerDelta.Y);

            GeoView.Scroll(centerDelta_P0);

            // Only the sign of zoomCoef matters here: each call steps a quarter level, and zero
            // takes the zoom-out step.
            GeoView.Level += zoomCoef > 0 ? 0.25 : -0.25;

            GeoView.Center = position;

            if (zoomCoef > 0)
            {
                GeoView.Scroll(new Point2DF(centerDelta.X, centerDelta.Y));
            }
            else
            {
                GeoView.Scroll(new Point2DF(centerDelta.X, centerDelta.Y));
            }

            SetDirty();
        }

        public void OnZoomSpeedControl(Point2DF location, float zoomCoef)
        {
            if (zoomCoef < 0)
            {
                if (GeoView.Level <= MIN_LEVEL)
                    return;
            }
            // Clamped so that one call changes the level by at most half a level in either
            // direction.
            if (zoomCoef < -0.5)
                zoomCoef = -0.5f;
            if (zoomCoef > 0.5)
                zoomCoef = 0.5f;
            ZoomPos = location;


            var clientArea = this.GeoView.CanvasSize;
            var position = this.GeoView.PixelToPos(location);

            GeoView.Center = position;
            GeoView.Level += zoomCoef;
            // After centering on the pointed position and zooming, the new center is the position
            // at the pixel that mirrors the pointer across the canvas center. On an 800x600
            // canvas, pointer (600,300) gives offset (200,0) and pixel (200,300), which puts the
            // pointed position back at x 600.
            var centerDelta = new Point2DF(location.X - clientArea.Width / 2f, location.Y - clientArea.Height / 2f);

            var originDelta = new Point2DF(clientArea.Width / 2f - centerDelta.X, clientArea.Height / 2f - centerDelta.Y);
            var centerPosWhichIsOnOrigin = this.GeoView.PixelToPos(originDelta);

            GeoView.Center = centerPosWhichIsOnOrigin;

            SetDirty();
        }
    }
}
