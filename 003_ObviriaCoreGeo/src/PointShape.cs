/*
 * A map shape for a single position, drawn as a filled circle, with a hit test that measures the
 * distance to a clicked position in screen pixels. The position is normalized once at
 * construction, and the draw size scales with the global scale factor.
 */
using System;
using Obviria.Core;
using GenColor = GenDrawing.GenColor;
using GenGraphics = GenDrawing.GenGraphics;

namespace Obviria.CoreGeo
{
    public class PointShape : IShape, IDisposable, IIntersectable   
    {
        private LatLon _Position;
        #region IShape Members
        public object BusinessObject { get; set; }
        public GenColor Color { get; set; }
        public float SizePixel { get; set; }
        /// <summary>
        /// Construit une forme représentant un point
        /// </summary>
        /// <param name="position"></param>
        public PointShape(LatLon position)
        {
            this._Position = position.Normalized;
            this.Color = GenColor.Black;
            this.SizePixel = 1f;

        }
        public LatLon Position
        {
            get { return _Position; }
        }
        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            Point2DF pt = canvas.PosToPixel(this._Position);
            // The circle's diameter is SizePixel times the global scale, centred on the projected
            // pixel.
            float halfSize = SizePixel * (DNS.GlobalScale.Scale) / 2f;
            Rectangle2DF rect = new Rectangle2DF(pt.X - halfSize, pt.Y - halfSize, SizePixel * DNS.GlobalScale.Scale, SizePixel * DNS.GlobalScale.Scale);
            genGraphics.FillEllipse(rect, this.Color);
        }
        public BoundingBox BoundingBox
        {
            get { return BoundingBox.FromSinglePosition(this._Position); }
        }
        public bool Intersects(IGeoCanvas canvas, LatLon pt, out double distancePixel)
        {
            // Counts one degree as 60 nautical miles of 1852 m each. So 0.001 degree is about 111
            // m, which at 10 m per pixel is about 11 pixels, inside the 20-pixel limit at scale 1.
            double distance = Math.Sqrt((pt.Latitude - _Position.Latitude) * (pt.Latitude - _Position.Latitude) + (pt.Longitude - _Position.Longitude) * (pt.Longitude - _Position.Longitude)) * 1852 * 60;
            distancePixel = distance / canvas.PixelSize;
            return distancePixel < 20 * DNS.GlobalScale.Scale;
        }


        /// <summary>
        /// The shape holds nothing that needs releasing.
        /// </summary>
        public void Dispose()
        {
            // nothing
        }
        #endregion
    }
}
