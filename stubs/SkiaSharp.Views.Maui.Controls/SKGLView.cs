// Stand-in for SkiaSharp.Views.Maui.Controls (not served): the OpenGL view, drawn here on a raster
// surface (see SKRasterSurfaceView), so GRContext is null. There is no display clock either: while
// HasRenderLoop is true, the host program draws each frame by calling InvalidateSurface().
using System;
using Microsoft.Maui.Controls;
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKGLView : SKRasterSurfaceView
    {
        #region Fields

        public static readonly BindableProperty HasRenderLoopProperty =
            BindableProperty.Create(nameof(HasRenderLoop), typeof(bool), typeof(SKGLView), false);

        private GRBackendRenderTarget _RenderTarget;

        #endregion

        #region Properties

        public bool HasRenderLoop
        {
            get => (bool)GetValue(HasRenderLoopProperty);
            set => SetValue(HasRenderLoopProperty, value);
        }

        /// <summary>No GPU here: always null.</summary>
        public GRContext GRContext => null;

        #endregion

        #region Events

        public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

        #endregion

        #region Methods

        protected override void OnPaintSurface(SKSurface surface, SKImageInfo info)
        {
            if (_RenderTarget == null || _RenderTarget.Width != info.Width || _RenderTarget.Height != info.Height)
            {
                _RenderTarget?.Dispose();
                _RenderTarget = new GRBackendRenderTarget(info.Width, info.Height, 0, 8,
                    new GRGlFramebufferInfo(0, info.ColorType.ToGlSizedFormat()));
            }
            PaintSurface?.Invoke(this, new SKPaintGLSurfaceEventArgs(surface, _RenderTarget));
        }

        #endregion
    }
}
