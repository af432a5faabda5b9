// Stand-in for SkiaSharp.Views.Maui.Controls (not served). There is no screen here: the views of the
// stand-in paint on a raster SKSurface of their size, which stays alive between paints (as a window's
// back buffer does) so that the last drawing can be read back, e.g. saved as PNG by a host program.
using System;
using Microsoft.Maui.Controls;

namespace SkiaSharp.Views.Maui.Controls
{
    public abstract class SKRasterSurfaceView : View
    {
        #region Fields

        private SKSurface _Surface;
        private SKImageInfo _Info;

        #endregion

        #region Properties

        /// <summary>Surface size in pixels set by the host; when empty, the laid-out Width x Height is used.</summary>
        public SKSizeI SurfaceSize { get; set; }

        #endregion

        #region Methods

        /// <summary>Raises PaintSurface now; does nothing while the view has no size.</summary>
        public void InvalidateSurface()
        {
            int width = SurfaceSize.IsEmpty ? (int)Math.Round(Width) : SurfaceSize.Width;
            int height = SurfaceSize.IsEmpty ? (int)Math.Round(Height) : SurfaceSize.Height;
            if (width <= 0 || height <= 0)
                return;

            if (_Surface == null || _Info.Width != width || _Info.Height != height)
            {
                _Surface?.Dispose();
                _Info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
                _Surface = SKSurface.Create(_Info);
            }

            OnPaintSurface(_Surface, _Info);
            _Surface.Canvas.Flush();
        }

        /// <summary>The pixels of the last paint, or null before the first one.</summary>
        public SKImage Snapshot()
        {
            return _Surface?.Snapshot();
        }

        protected abstract void OnPaintSurface(SKSurface surface, SKImageInfo info);

        /// <summary>A view that gets a new size paints again, as on screen.</summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        #endregion
    }
}
