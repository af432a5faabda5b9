// Stand-in for SkiaSharp.Views.Maui (not served): the arguments of SKCanvasView.PaintSurface.
using System;

namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}
