/*
 * A filled circle of fixed pixel diameter at a geographic position, drawn centered on the
 * projected point.
 */
using Obviria.Core;
using Obviria.GenDrawing;

namespace Obviria.CoreGeo
{
    public class PointShape : IShape
    {
        object _ToRemove;
        LatLon _Position;

        public object BusinessObject {
            set
            {
                _ToRemove = value;
            }
        }
        public GenColor Color { get; set; }
        public float SizePixel { get; set; }

        /// <summary>
        /// Normalizing at construction means Draw and BoundingBox always use the normalized
        /// position.
        /// </summary>
        public PointShape(LatLon position)
        {
            _Position = position.Normalized;
            Color = GenColor.Black;
            SizePixel = 1f;
        }

        public LatLon Position
        {
            get { return _Position; }
        }

        #region IShape Members

        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            Point2DF ptf = canvas.PosToPixel(_Position);
            float siz = SizePixel / 2f;
            // The circle is centered on the point: a 15-pixel size spans 7.5 pixels on each side
            // of the projected position.
            Rectangle2DF elip = new Rectangle2DF(ptf.X - siz, ptf.Y - siz, SizePixel, SizePixel);
            genGraphics.FillEllipse(elip, Color);
        }

        public BoundingBox BoundingBox
        {
            get { return BoundingBox.FromSinglePosition(_Position); }
        }

        public void Dispose()
        {
        }

        #endregion
    }
}
