/*
 * Draws a text label at a map position: first a halo of copies around it for contrast, then the
 * text itself, optionally rotated about the anchor pixel. Sizes and offsets scale with the global
 * scale factor. Every transform pushed during Draw is popped before it returns.
 */
using System;
using Obviria.Core;
using GenColor = GenDrawing.GenColor;
using GenGraphics = GenDrawing.GenGraphics;
using GenStringAlignment = GenDrawing.GenStringAlignment;

namespace Obviria.CoreGeo
{
    public class TextShape : IShape, IDisposable
    {
        private LatLon _Position;
        #region IShape Members
        public GenColor Color { get; set; }
        public GenColor SurroundColor { get; set; }
        public float RotationDegree { get; set; }
        // 3D effect
        public bool Effect3D { get; set; }
        public string Text { get; set; }
        public float TextHeightPixel { get; set; }
        public GenStringAlignment HorizontalAlignment { get; set; }
        public GenStringAlignment VerticalAlignment { get; set; }
        public bool Bold { get; set; }
        public object BusinessObject { get; set; }
        public byte Alpha { get; set; }

        public TextShape(LatLon position, string text)
            : base()
        {
            this._Position = position.Normalized;
            this.Color = GenColor.Black;
            this.SurroundColor = GenColor.Empty;
            this.Text = text;
            // Defaults are 8-pixel black text, centred horizontally, far vertical alignment and
            // full opacity, with an automatic halo.
            this.TextHeightPixel = 8;
            this.HorizontalAlignment = GenStringAlignment.Center;
            this.VerticalAlignment = GenStringAlignment.Far;
            this.Alpha = byte.MaxValue;
        }
        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            Point2DF pt = canvas.PosToPixel(_Position);
            GenColor haloColor = SurroundColor;
            // With no halo color set, bright text (average RGB above 128) gets a black halo and
            // darker text gets a white one.
            if (SurroundColor.IsEmpty)
            {
                if (Color.MediumRGBValue > 128)
                    haloColor = GenColor.Black;
                else
                    haloColor = GenColor.White;
            }
            haloColor = haloColor.Fade(Alpha / 2);
            GenColor textColor = GenColor.FromArgb(Alpha, Color);

            Rectangle2DF realSize = genGraphics.MeasureStringRect(Text, "Segoe", TextHeightPixel * DNS.GlobalScale.Scale);
            float rotationDegree = RotationDegree;
            // The angle is folded into -180..180 only to choose the transform. 270 becomes -90 and
            // uses the plain rotation, while 135 uses the variant that also shifts by the measured
            // text width.
            if (rotationDegree < -180)
                rotationDegree += 360;
            if (rotationDegree > 180)
                rotationDegree -= 360;
            GenStringAlignment ha = HorizontalAlignment;
            if (rotationDegree != 0)
            {
                if (rotationDegree > 90 || rotationDegree < -90)
                {
                    genGraphics.PushTransformTranslateRotateScaleTranslateZob180(pt, new Point2DF((realSize.Right + realSize.Left) / DNS.GlobalScale.Scale, 0), RotationDegree, Point2DF.Empty);
                }
                else
                {
                    genGraphics.PushTransformTranslateRotateScaleTranslate(pt, RotationDegree, Point2DF.Empty);
                }
            }
            haloColor = GenColor.FromArgb(Alpha, haloColor);
            // surround
            int haloOffset = (int)(DNS.GlobalScale.Scale * 2);
            haloOffset = 2;
            // With an offset of 2 this draws nine copies, at -2, 0 and 2 pixels in each direction
            // times the scale, the centre one included.
            for (int x = -haloOffset; x <= haloOffset; x += haloOffset)
                for (int y = -haloOffset; y <= haloOffset; y += haloOffset)
                    genGraphics.DrawText(this.Text, "Segoe", TextHeightPixel * DNS.GlobalScale.Scale, haloColor, new Point2DF(pt.X + x * DNS.GlobalScale.Scale, pt.Y + y * DNS.GlobalScale.Scale), this.Bold, ha, VerticalAlignment);
            // The extra -5 degree rotation applies only to the main text, not to the halo.
            if (Effect3D)
                genGraphics.PushTransformTranslateRotateScaleTranslate(pt, -5, Point2DF.Empty);

            // normal text
            genGraphics.DrawText(this.Text, "Segoe", TextHeightPixel * DNS.GlobalScale.Scale, textColor, new Point2DF(pt.X, pt.Y), this.Bold, ha, VerticalAlignment);
            // Pops run in reverse order of the pushes, so the transform stack ends where it
            // started.
            if (Effect3D)
                genGraphics.PopTransform();
            if (rotationDegree != 0)
                genGraphics.PopTransform();


        }
        public BoundingBox BoundingBox
        {
            get { return BoundingBox.FromSinglePosition(_Position); }
        }
        #endregion


        public void Dispose()
        {
            // None
        }
    }
}
