/*
 * A map shape that projects a list of positions to pixels and draws them as connected lines, with
 * the line width scaled by the global scale factor.
 */
using System;
using System.Collections.Generic;
using Obviria.Core;
using GenColor = GenDrawing.GenColor;
using GenGraphics = GenDrawing.GenGraphics;

namespace Obviria.CoreGeo
{
    public class PolylineShape : IShape, IDisposable
    {
        /// <summary>
        /// Holds the caller's list itself; Dispose sets it to null.
        /// </summary>
        private List<LatLon> _Points;
        #region IShape Members
        public GenColor Color { get; set; }
        public float Width { get; set; }
        public object BusinessObject { get; set; }
        public PolylineShape(List<LatLon> points)
            : base()
        {            
            _Points = points;
            this.Color = GenColor.Black;
            this.Width = 1f;

        }
        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            // After Dispose, nothing is drawn.
            if (_Points == null)
                return;
            List<Point2DF> l2df = new List<Point2DF>();
            foreach (LatLon latlon in _Points)
            {
                l2df.Add(canvas.PosToPixel(latlon));    
            }            
            genGraphics.DrawLines(l2df.ToArray(), this.Color, Width*DNS.GlobalScale.Scale, false);
        }

        public BoundingBox BoundingBox
        {
            // Always returns an empty box, whatever the points are.
            get { return BoundingBox.Empty; }
        }
        #endregion

        public void Dispose()
        {
            _Points = null;
        }
    }
}
