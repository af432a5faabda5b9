/*
 * Draws a sun centered horizontally just below the wind bar: a filled pale yellow circle when
 * MeldeTiaDesign is set, otherwise the soleil.png resource bitmap. Any exception during drawing is
 * swallowed, so a failure leaves the layer blank.
 */
using GenDrawing;
using Obviria.Core;
using Obviria.BusinessObjects;
using Obviria.WidgetImageFactory;

namespace Obviria.WidgetImageFactoryDNS
{
    public class LayerSun : SurfoLayer
    {
        public SurfSpotData AllData { get; set; }
        public int WindBarHeight { get; set; }
        public int WindBarTop { get; set; }

        public LayerSun(SurfSpotData allData, int windBarTop, int windBarHeight, SurfoLayerGraphics surfoCanvas) : base(surfoCanvas)
        {
            AllData = allData;
            WindBarHeight = windBarHeight;
            WindBarTop = windBarTop;
        }
        public override void Draw()
        {

        }
        public override void DrawBackground()
        {
            try
            {
                // The square's side is a third of the client height less 30. For example, a height
                // of 150 gives a side of 40, which is halved to 20 when the view is a single full
                // day.
                float rectHeight = (Projection.ClientRectangle.Height - 30) / 3f;
                if (Projection.IsSingleFullDay)
                {
                    rectHeight = rectHeight / 2;

                }
                // delta centers the square across the width: a width of 200 and a side of 40 give
                // a delta of 80.
                float delta = (Projection.ClientRectangle.Width - rectHeight) / 2;
                Rectangle2DF sunRect = new Rectangle2DF(Projection.ClientRectangle.Left + delta, Projection.ClientRectangle.Top + WindBarTop + WindBarHeight, rectHeight, rectHeight);

                if (_SurfoLayerGraphics.MeldeTiaDesign)
                {
                    var grow = (int)(sunRect.Width);
                    // Inflating by minus a fifth of the width on each side shrinks the circle: a
                    // 40 px square loses 8 px per side and ends at 24 px.
                    sunRect.Inflate(-grow / 5, -grow / 5);
                    var color = GenColor.FromArgb(255, 238, 153);
                    var fadedColor = FadeColorDueToSmallWidth(color, false);
                    Graphics.FillEllipse(sunRect, fadedColor);

                }
                else
                {
                    var bitSun = ResourceBitmaps.Get("soleil.png");
                    Graphics.DrawImage(bitSun, sunRect);
                }

            }
            catch
            { }
        }
    }
}
