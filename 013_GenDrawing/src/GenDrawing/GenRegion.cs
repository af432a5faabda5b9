/*
 * Turns its polygon path into a Skia region covering the same area.
 */
using SkiaSharp;

namespace GenDrawing
{
    public class GenRegion
    {
        private GenGraphicsPath _Path;

        public SKRegion CreateSKRegion()
        {
            var skRegion=new SKRegion(this._Path.CreatePath());
            return skRegion;
        }
    }
}
