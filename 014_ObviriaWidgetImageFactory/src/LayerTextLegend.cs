/*
 * Paints the legend column, only when IsLegend is set. It lays a translucent white wash, then the
 * word "Vent" centred in the wind bar when it fits. Two label bitmaps follow: one centred in the
 * swell area below the maximum swell height, and one midway between that height and the wind bar's
 * bottom. Positions are computed relative to the client rectangle and shifted by its top-left
 * corner before drawing. Both bitmaps are skipped when the swell label would land within 16 px of
 * the right edge.
 */
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.WidgetImageFactory
{
    internal class LayerTextLegend : SurfoLayer
    {
        public Swell _MixedSwell { get; set; }

        public int WindBarHeight { get; set; }

        public int WindBarTop { get; set; }

        public LayerTextLegend(Swell mixedSwell, int windBarPositionY, int windBarHeight, SurfoLayerGraphics surfoCanvas) : base(surfoCanvas)
        {
            _MixedSwell = mixedSwell;
            WindBarHeight = windBarHeight;
            WindBarTop = windBarPositionY;
        }
        public override void Draw()
        {
            if (!_SurfoLayerGraphics.IsLegend)
            {
                return;
            }
            // The wash is lighter, at alpha 50, in MeldeTiaDesign and alpha 150 otherwise.
            byte whiteAlpha = _SurfoLayerGraphics.MeldeTiaDesign ? (byte)50 : (byte)150;
            Graphics.FillRectangle(ClientRectangle, GenColor.FromArgb(whiteAlpha, GenColor.White));
            float swellHeightMaximum;
            if (_MixedSwell != null)
            {
                swellHeightMaximum = _MixedSwell.GetSwellHeightMaximum();
            }
            else
            {
                // Without a swell, a maximum of 3 is assumed when placing the swell label.
                swellHeightMaximum = 3;
            }

            var mainBlockOffset = ClientRectangle;
            var size = new Size2D(mainBlockOffset.Left, mainBlockOffset.Top);
            var measure = Graphics.MeasureString("Vent", "Arial", 10, false);
            // "Vent" is drawn only if its measured width is below the client width.
            if (measure.Width < ClientRectangle.Width)
            {
                var ventRect = new Rectangle2DF(0, WindBarTop, Projection.ClientRectangle.Width, WindBarHeight);
                ventRect.Offset((Point2DF)mainBlockOffset.Location);
                Graphics.DrawText("Vent", "Arial", 13, GenColor.Black, ventRect, false, GenStringAlignment.Center, GenStringAlignment.Center, true);
            }
            {
                // y is the maximum swell height's screen position relative to the client top. The
                // swell label is centred halfway between y and the client bottom, at x 35.
                float y = Projection.ToScreenY(swellHeightMaximum) - ClientRectangle.Top;
                Point2DF pos = new Point2DF(35, y + (ClientRectangle.Height - y) / 2);
                pos.Y = (int)pos.Y;
                var bmp = ResourceBitmaps.Get("text_SwellM.png");
                Point2DF finalPos = pos - new Size2DF((bmp.Size.Width / 2), (bmp.Size.Height / 2));
                if (finalPos.X < (ClientRectangle.Width - 16))
                {
                    // The swell label is pulled up when it would extend past the projection's
                    // bottom.
                    if (finalPos.Y + bmp.Size.Height > Projection.ClientRectangle.Bottom)
                    {
                        finalPos.Y = Projection.ClientRectangle.Height - bmp.Size.Height;
                    }
                    finalPos += (Size2DF)size;
                    Graphics.DrawImage(bmp, finalPos);

                    // Example: y 60 and a wind bar spanning 100 to 130 centre the weather bitmap
                    // at y 95.
                    var windBarBottom = WindBarTop + WindBarHeight;
                    var windBarCenter = (y + windBarBottom) / 2;
                    var pos2 = new Point2DF(35, windBarCenter);
                    pos2.Y = (int)pos2.Y;
                    var bmp2 = ResourceBitmaps.Get("Text_Meteo.png");
                    Graphics.DrawImage(bmp2, (pos2 - (new Size2DF(bmp2.Size.Width / 2, bmp2.Size.Height / 2))) + (Size2DF)size);
                }
            }
        }

        /// <summary>
        /// Overridden empty, so this layer paints no background of its own.
        /// </summary>
        public override void DrawBackground()
        {
        }
    }
}
