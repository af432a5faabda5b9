/*
 * Draws one geographic bounding box as a rectangle, by default with a black 1-pixel outline and a
 * transparent fill. The box is projected to one pixel rectangle plus an optional second one, and
 * both get the same treatment. The outline and fill steps are each skipped when their colour's
 * alpha is zero, and the fill is painted after the outline.
 */
using GenDrawing;
using Obviria.Core;
using Obviria.CoreGeo.DNS;

namespace Obviria.CoreGeo.Shapes
{
    public class BoundingBoxShape : IShape
    {
        BoundingBox _BoundingBox;

        public GenColor LineColor
        {get;set;}
        public GenColor FillColor
        {get;set;}
        public float LineWidth
        { get; set; }
        public object BusinessObject 
        { get; set; }
        public BoundingBoxShape(BoundingBox boundingBox)
        {
            _BoundingBox = boundingBox;
            LineColor = GenColor.Black;
            FillColor = GenColor.Transparent;
            LineWidth = 1;
        }
        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            Rectangle2DF rectL;
            var rectR = canvas.PosToPixel(_BoundingBox, out rectL);

            if (this.LineColor.A > 0)
            {
                // The line width is scaled by GlobalScale.Scale, so width 1 at scale 2 gives a
                // 2-pixel stroke.
                genGraphics.DrawRectangle(rectR, LineColor, LineWidth * GlobalScale.Scale);
                if (!rectL.IsEmpty)
                    genGraphics.DrawRectangle(rectL, LineColor, LineWidth * GlobalScale.Scale);

            }

            if (this.FillColor.A > 0)
            {
                genGraphics.FillRectangle(rectR, FillColor);
                if (!rectL.IsEmpty)
                    genGraphics.FillRectangle(rectL, FillColor);
            }
        }

        public BoundingBox BoundingBox => _BoundingBox;
        public void Dispose()
        {
            //nothing here
        }
    }
}
