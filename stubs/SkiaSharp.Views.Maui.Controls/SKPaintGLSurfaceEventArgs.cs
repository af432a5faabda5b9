// Stand-in for SkiaSharp.Views.Maui (not served): the arguments of SKGLView.PaintSurface.
using System;

namespace SkiaSharp.Views.Maui
{
    public class SKPaintGLSurfaceEventArgs : EventArgs
    {
        public SKPaintGLSurfaceEventArgs(SKSurface surface, GRBackendRenderTarget backendRenderTarget)
        {
            Surface = surface;
            BackendRenderTarget = backendRenderTarget;
        }

        public SKSurface Surface { get; }

        /// <summary>Describes the target only (its size); the pixels are in the raster Surface.</summary>
        public GRBackendRenderTarget BackendRenderTarget { get; }
    }
}
