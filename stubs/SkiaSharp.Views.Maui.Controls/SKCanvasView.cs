// Stand-in for SkiaSharp.Views.Maui.Controls (not served): a canvas view whose InvalidateSurface()
// raises PaintSurface on a raster surface of its size (see SKRasterSurfaceView).
using System;
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : SKRasterSurfaceView
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        protected override void OnPaintSurface(SKSurface surface, SKImageInfo info)
        {
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }
    }
}
