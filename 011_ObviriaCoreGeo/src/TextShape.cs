/*
 * A text label anchored at a geographic position and drawn with a one-pixel halo for contrast.
 * Draw first picks a halo color, either SurroundColor or, when that is Empty, black or white
 * chosen from the text color's brightness. It draws the text nine times in the halo color at every
 * offset from -1 to +1 pixel, then once on top in the main color with Alpha applied. BoundingBox
 * is just the anchor point, so the label's extent in pixels is not included.
 */
using System;
using Obviria.Core;
using Obviria.GenDrawing;

namespace Obviria.CoreGeo
{
    public class TextShape : IShape
    {
        LatLon _Position;

        public GenColor Color { get; set; }
        public GenColor SurroundColor { get; set; }
        public string Text { get; set; }
        public float TextHeightPixel { get; set; }
        public GenStringAlignment HorizontalAlignment { get; set; }
        public GenStringAlignment VerticalAlignment { get; set; }
        public bool Bold
        {
            get
            {
                return _Bold;
            }
        }
        public Byte Alpha { get; set; }
        private bool _Bold;

        public TextShape(LatLon position, string text)
        {
            // Vertical alignment defaults to Far, and Alpha to 255 (fully opaque).
            _Position = position.Normalized;
            Color = GenColor.Black;
            SurroundColor = GenColor.Empty;
            Text = text;
            TextHeightPixel = 8;
            HorizontalAlignment = GenStringAlignment.Left;
            VerticalAlignment = GenStringAlignment.Far;
            Alpha = 255;
        }

        #region IShape Members

        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            Point2DF ptf = canvas.PosToPixel(_Position);
            GenColor sc = SurroundColor;
            if (SurroundColor.IsEmpty)
            {
                // A bright text color, with MediumRGBValue above 128, gets a black halo, and a
                // darker one gets a white halo.
                if (Color.MediumRGBValue > 128)
                {
                    sc = GenColor.Black;
                }
                else
                {
                    sc = GenColor.White;
                }
            }
            // The halo is faded by half of Alpha. With Alpha 255, Fade receives 127.
            sc = sc.Fade(Alpha / 2);

            GenColor c = GenColor.FromArgb(Alpha, Color);

            // The nine offsets include (0, 0), so the halo is also painted directly under the
            // final text.
            for (int x = -1; x <= 1; x++)
                for (int y = -1; y <= 1; y++)
                    genGraphics.DrawText(Text, "Segoe", TextHeightPixel, sc, new Point2DF(ptf.X + x, ptf.Y + y), Bold, HorizontalAlignment, VerticalAlignment);

            genGraphics.DrawText(Text, "Segoe", TextHeightPixel, c, ptf, Bold, HorizontalAlignment, VerticalAlignment);
        }

        public BoundingBox BoundingBox
        {
            get { return BoundingBox.FromSinglePosition(_Position); }
        }

        public void Dispose()
        {
        }

        #endregion
    }}
