/*
 * A map shape for one segment between two positions, normalized at construction. It is drawn as a
 * single line with an optional dash and arrow, and its width scales with the global scale factor.
 */
using System;
using Obviria.Core;
using GenColor = GenDrawing.GenColor;
using GenGraphics = GenDrawing.GenGraphics;

namespace Obviria.CoreGeo
{
    public class SegmentShape : IShape, IDisposable
    {
        private LatLonSegment _Segment;
        public GenColor Color { get; set; }
        public float Width { get; set; }
        public bool Arrow { get; set; }
        public bool Dash { get; set; }
        public object BusinessObject { get; set; }
        public SegmentShape(LatLonSegment segment)
            : base()
        {
            this._Segment = segment.Normalized;
            this.Color = GenColor.Black;
            this.Width = 1f;
        }
        #region IShape Members
        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            Point2DF pt1 = canvas.PosToPixel(_Segment.Position1);
            Point2DF pt2 = canvas.PosToPixel(_Segment.Position2);

            // The points go to DrawLine as the second position first, then the first, so any arrow
            // follows that order.
            genGraphics.DrawLine(pt2, pt1, this.Color, Width*DNS.GlobalScale.Scale, Dash, Arrow);
        }

        public BoundingBox BoundingBox
        {
            // The box spans both end positions.
            get { return BoundingBox.CreateFromPositionsAndCheck(_Segment.Position1, _Segment.Position2); }
        }
        #endregion

        public void Dispose()
        {
            // None
        }
    }
}
