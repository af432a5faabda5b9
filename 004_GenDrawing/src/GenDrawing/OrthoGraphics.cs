/*
 * Draws chart primitives given in date/value coordinates onto a GenGraphics surface. Each drawing
 * call first maps its OrthoPoints to pixels through the held OrthoProjector, then passes pixel
 * coordinates, colors and widths on to GenGraphics. SetClientRectangle and the ClientRectangle
 * property configure that same projector, so both should be set before drawing for points to land
 * in the intended area.
 */
using System;
using Core = Obviria.Core;

namespace GenDrawing
{
    public class OrthoGraphics
    {
        private GenGraphics _GenGraphics;
        private OrthoProjector _Projector;

        public OrthoGraphics(OrthoProjector orthoProjector, GenGraphics graphics)
        {
            _Projector = orthoProjector;
            GenGraphics = graphics;
        }

        public void SetClientRectangle(DateTime dateMin, DateTime dateMax, double minValue, double maxValue)
        {
            // Sets only the projector's data ranges; its ClientRectangle is set separately through
            // the property below.
            _Projector.DateMin = dateMin;
            _Projector.DateMax = dateMax;

            _Projector.ValueMin = minValue;
            _Projector.ValueMax = maxValue;
        }


        /// <summary>
        /// The projector is held by reference, so changes made through this class affect every
        /// other holder of it.
        /// </summary>
        public OrthoProjector Projector
        {
            get { return _Projector; } set { _Projector = value; }
        }

        public GenGraphics GenGraphics { set { _GenGraphics = value; } get { return _GenGraphics; } }

        public Core.Rectangle2DF ClientRectangle
        {
            get { return _Projector.ClientRectangle; } set { _Projector.ClientRectangle = value; }
        }

        public void DrawLine(OrthoPoint pt1, OrthoPoint pt2, GenColor color, float width, bool dash, bool arrow)
        {
            _GenGraphics.DrawLine(_Projector.PosToPixel(pt1), _Projector.PosToPixel(pt2), color, width, dash, arrow);
        }

        public void DrawLines(OrthoPoint[] positions, GenColor color, float width = 1, bool dash = false)
        {
            Core.Point2DF[] ptArray = new Core.Point2DF[positions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                ptArray[i] = this._Projector.PosToPixel(positions[i]);
            }
            _GenGraphics.DrawLines(ptArray, color, width, dash);
        }

        public void FillPolygonBar(OrthoPoint[] positions, float bottomY, GenColor color)
        {
            // The two extra slots close the shape down to a baseline.
            Core.Point2DF[] ptArray = new Core.Point2DF[positions.Length + 2];
            for (int i = 0; i < positions.Length; i++)
            {
                ptArray[i] = this._Projector.PosToPixel(positions[i]);
            }
            // bottomY is already in pixels and is not projected. Points mapped to (10,40) and
            // (20,30) with bottomY 100 give the polygon (10,40), (20,30), (20,100), (10,100). An
            // empty positions array fails here at index -1.
            ptArray[positions.Length] = new Core.Point2DF(ptArray[positions.Length - 1].X, bottomY);
            ptArray[positions.Length + 1] = new Core.Point2DF(ptArray[0].X, bottomY);
            _GenGraphics.FillPolygon(ptArray, color, GenDrawing.GenGraphics.FillType.Windings);
        }

        public Core.Size2DF MeasureString(String text, String fontName, float fontSize, bool bold = false)
        {
            return _GenGraphics.MeasureString(text, fontName, fontSize, bold);
        }

        public void DrawText(String text, String fontName, float fontSize, GenColor textColor, GenColor surroundColor, OrthoPoint point, bool bold = false, GenStringAlignment horizontalAlignment = GenStringAlignment.Near, float horizShiftPixel = 0)
        {
            var ptPix = _Projector.PosToPixel(point);

            // Four copies in surroundColor, shifted one pixel left, right, up and down, form a
            // halo, and textColor is drawn last so the text sits on top. Vertical alignment is
            // always Near, and horizShiftPixel moves every copy by the same pixel amount.
            _GenGraphics.DrawText(text, fontName, fontSize, surroundColor, new Core.Point2DF(horizShiftPixel + ptPix.X - 1, ptPix.Y), bold, horizontalAlignment, GenStringAlignment.Near);
            _GenGraphics.DrawText(text, fontName, fontSize, surroundColor, new Core.Point2DF(horizShiftPixel + ptPix.X + 1, ptPix.Y), bold, horizontalAlignment, GenStringAlignment.Near);
            _GenGraphics.DrawText(text, fontName, fontSize, surroundColor, new Core.Point2DF(horizShiftPixel + ptPix.X,     ptPix.Y - 1), bold, horizontalAlignment, GenStringAlignment.Near);
            _GenGraphics.DrawText(text, fontName, fontSize, surroundColor, new Core.Point2DF(horizShiftPixel + ptPix.X,     ptPix.Y + 1), bold, horizontalAlignment, GenStringAlignment.Near);

            _GenGraphics.DrawText(text, fontName, fontSize, textColor, new Core.Point2DF(horizShiftPixel + ptPix.X, ptPix.Y), bold, horizontalAlignment, GenStringAlignment.Near);
        }

        public void FillCircle(OrthoPoint position, GenColor color, float radiusPixel)
        {
            var ptPix = _Projector.PosToPixel(position);
            // The bounding square has side 2*radiusPixel and is centred on the projected point;
            // centre (50,20) with radius 5 gives (45,15,10,10).
            var rect = new Core.Rectangle2DF(ptPix.X - radiusPixel, ptPix.Y - radiusPixel, 2 * radiusPixel, 2 * radiusPixel);

            _GenGraphics.FillEllipse(rect, color);
        }

        public void DrawCircle(OrthoPoint position, GenColor color, float radiusPixel, float width)
        {
            // Same bounding square as FillCircle; width is the stroke width passed to DrawEllipse.
            var ptPix = _Projector.PosToPixel(position);
            var rect = new Core.Rectangle2DF(ptPix.X - radiusPixel, ptPix.Y - radiusPixel, 2 * radiusPixel, 2 * radiusPixel);

            _GenGraphics.DrawEllipse(rect, color, width);
        }
    }
}
