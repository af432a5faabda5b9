/*
 * Paints only a background: a vertical linear gradient from a deep blue to a lighter blue, with a
 * different pair of blues when MeldeTiaDesign is set on the shared layer graphics. Draw adds
 * nothing.
 */
using Obviria.Core;
using GenDrawing;

namespace Obviria.WidgetImageFactory
{
    internal class LayerBackground : SurfoLayer
    {
       public BusinessObjects.SurfSpotData AllData { get; set; }
        public int WindBarHeight { get; set; }
        public int WindBarTop { get; set; }

       public LayerBackground( SurfoLayerGraphics surfoCanvas) : base(surfoCanvas)
       {
  
       }

        public override void DrawBackground()
        {
            // The width is one pixel larger than the client rectangle, so the fill covers one
            // column past it.
            var rectB = new Rectangle2DF((float)this.ClientRectangle.X, (float)this.ClientRectangle.Y, (float)(this.ClientRectangle.Width+1), (float)this.ClientRectangle.Height);
            GenColor coleur = GenColor.FromArgb(21, 35, 186);
            GenColor coleurDeuxième = GenColor.FromArgb(139, 163, 219);
            if (_SurfoLayerGraphics.MeldeTiaDesign)
            {
                coleur = GenColor.FromArgb(45, 124, 196);
                coleurDeuxième = GenColor.FromArgb(176, 218, 244);
            }

            // The gradient runs from y = 0 to the client bottom, so a client rectangle that starts
            // below 0 begins partway along the ramp.
            Graphics.FillRectangleWithLinearGradient(rectB,new Point2DF(0,0), coleur,new Point2DF(0, ClientRectangle.Bottom), coleurDeuxième);

            
        }
        public override void Draw()
        {
        }

    }
}
