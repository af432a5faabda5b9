/*
 * Draws a sun below the wind bar, centred horizontally: a faded pale-yellow disc in the
 * MeldeTiaDesign style, otherwise the soleil.png image. Exceptions are swallowed.
 */
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.GenDrawing;
using Obviria.WidgetImageFactory;
using Obviria.CoreGeo;
using System;

namespace Obviria.WidgetImageFactoryDNS
{
    public class LayerSun : SurfoLayer
    {
        private SurfSpotData _AllData;

        public SurfSpotData AllData { set { _AllData = value; } }
        
        public int WindBarHeight { get; set; }
        public int WindBarTop { get; set; }
        public LayerSun(SurfSpotData allData, int windBarTop, int windBarHeight,  SurfoLayerGraphics surfoCanvas)
            : base(surfoCanvas)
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
                // The side is a third of the client height minus 30, halved for a single full day:
                // a height of 330 gives 100, or 50.
                float size = (Projection.ClientRectangle.Height - 30) / 3f;
                if (Projection.IsSingleFullDay)
                    size /= 2;

                float x = (Projection.ClientRectangle.Width - size) / 2;
                // The top sits just below the wind bar, at WindBarTop plus WindBarHeight.
                Rectangle2DF r = new Rectangle2DF(Projection.ClientRectangle.Left + x, Projection.ClientRectangle.Top + WindBarTop + WindBarHeight, size, size);

                if (_SurfoLayerGraphics.MeldeTiaDesign)
                {
                    int r6 = (int)r.Width ;
                    // Shrinks the square by a fifth of its side on every edge, so a 100 px square
                    // becomes 60 px before the disc is filled.
                    r.Inflate(- r6 / 5,- r6 / 5);

                    GenColor colorCer = GenColor.FromArgb(255,238, 153);
                    GenColor color = FadeColorDueToSmallWidth(colorCer, false);
                    Graphics.FillEllipse(r, color);
                    return;
                }
                
                GenBitmap sunImage = ResourceBitmaps.Get("soleil.png");

                Graphics.DrawImage(sunImage, r);
            }
            catch(Exception e)
            {
            }

        }

    }
}
