/*
 * Paints the legend strip: a translucent white backing, a "Vent" caption centred in the wind bar,
 * and two label images. The swell label is centred between the swell-maximum height and the legend
 * bottom. The weather label is centred between that height and the bottom of the wind bar. It
 * draws nothing on non-legend canvases, and DrawBackground is overridden to draw nothing.
 */
using Obviria.BusinessObjects;
using GenDrawing;
using SkiaSharp;
using Color = GenDrawing.GenColor;
using Obviria.Core.Data;
using Obviria.Core;

namespace Obviria.WidgetImageFactory
{
    class LayerTextLegend : SurfoLayer
    {
        public Swell _MixedSwell { get; set; }
        public int WindBarHeight { get; set; }
        public int WindBarTop { get; set; }

        public LayerTextLegend(Swell mixedSwell, int windBarPositionY, int windBarHeight, SurfoLayerGraphics surfoCanvas)
            : base(surfoCanvas)
        {

            this._MixedSwell = mixedSwell;
            this.WindBarHeight = windBarHeight;
            this.WindBarTop = windBarPositionY;
        }

        public override void Draw()
        {
            if (!_SurfoLayerGraphics.IsLegend)
                return;

            // The backing is white at alpha 50 in the BratavanMarquesDesign and 150 otherwise.
            byte backgroundAlpha = _SurfoLayerGraphics.BratavanMarquesDesign ? (byte)50 : (byte)150;
            Graphics.FillRectangle(this.ClientRectangle, Color.FromArgb(backgroundAlpha, Color.White));

            float swellMax;
            if (_MixedSwell != null)
            {
                // Without a swell, label placement assumes a maximum of 3.
                swellMax = _MixedSwell.GetSwellHeightMaximum();
            }
            else
            {
                swellMax = 3;
            }

            Rectangle2D local_ClientRectangle = this.ClientRectangle;
            Size2D clientOffset = new Size2D(local_ClientRectangle.Left, local_ClientRectangle.Top);

            // The fit test measures "Vent" at size 10 against the legend width, but the caption is
            // drawn at size 13 and centred over the projection's width, shifted to the legend's
            // location.
            var measureseVent = Graphics.MeasureString("Vent", "Arial", 10, false);
            if (measureseVent.Width < this.ClientRectangle.Width)
            {
                var endrectVent = new Rectangle2DF(0, this.WindBarTop, Projection.ClientRectangle.Width, this.WindBarHeight);
                endrectVent.Offset(local_ClientRectangle.Location);
                Graphics.DrawText("Vent", "Arial", 13, Color.Black, endrectVent, false, GenStringAlignment.Center, GenStringAlignment.Center, true);
            }

            // locy is the swell maximum's screen height relative to the legend top; the label
            // centre is halfway from there to the legend bottom. E.g. height 200 and locy 80 give
            // y 140.
            float locy = Projection.ToScreenY(swellMax) - this.ClientRectangle.Top;
            Point2DF loc = new Point2DF(35, locy + (this.ClientRectangle.Height - locy) / 2);
            loc.Y = (int)loc.Y;
            var im = ResourceBitmaps.Get("text_SwellM.png");
            var swellLabelPos = loc - new Size2DF(im.Size.Width / 2, im.Size.Height / 2);

            // Both images are drawn only when the swell label's left edge is more than 16 pixels
            // short of the legend's right side.
            if (swellLabelPos.X < this.ClientRectangle.Width - 16)
            {
                // A label that would extend past the projection bottom is pulled up to end at the
                // projection height, in legend-local coordinates, before clientOffset is added.
                if (swellLabelPos.Y + im.Size.Height > Projection.ClientRectangle.Bottom)
                {
                    swellLabelPos.Y = Projection.ClientRectangle.Height - im.Size.Height;
                }

                swellLabelPos += clientOffset;

                Graphics.DrawImage(im, swellLabelPos);

                // The weather label centres between the swell line and the wind bar's bottom, e.g.
                // WindBarTop 10, height 30 and locy 80 give y 60.
                float windTop = WindBarTop + WindBarHeight;
                float yTextMid = (locy + windTop) / 2;

                Point2DF loc2 = new Point2DF(35, yTextMid);
                loc2.Y = (int)loc2.Y;
                im = ResourceBitmaps.Get("Text_Meteo.png");
                Graphics.DrawImage(im, loc2 - new Size2DF(im.Size.Width / 2, im.Size.Height / 2) + clientOffset);
            }
        }

        public override void DrawBackground()
        {
        }
    }
}
