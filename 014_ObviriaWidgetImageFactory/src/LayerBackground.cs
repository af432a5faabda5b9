using Obviria.GenDrawing;
using Obviria.Core;

namespace Obviria.WidgetImageFactory
{
    /// <summary>
    /// Define a custom layer drawer
    /// <br/> This drawer will fill the background with a sky gradient.
    /// </summary>
    internal class LayerBackground : SurfoLayer
    {
        /// <summary>
        /// Build a new background drawer.
        /// </summary>
        public LayerBackground(SurfoLayerGraphics surfoCanvas) : base(surfoCanvas)
        {
        }
        /// <summary>
        /// Actual code to draw the background gradient.
        /// </summary>
        public override void DrawBackground()
        {
            // The width is one pixel wider than the client area, so the gradient reaches the right
            // edge.
            Rectangle2DF r = new Rectangle2DF(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width + 1, ClientRectangle.Height);

            GenColor c1 = GenColor.FromArgb(21, 35, 186);
            GenColor c2 = GenColor.FromArgb(139, 163, 219);

            // The design option swaps the default sky for a lighter pair of blues.
            if (_SurfoLayerGraphics.MeldeTiaDesign)
            {
                c1 = GenColor.FromArgb(45, 124, 196);
                c2 = GenColor.FromArgb(176, 218, 244);
            }
            // The gradient runs top to bottom, from c1 at y 0 to c2 at the bottom of the client
            // area.
            Graphics.FillRectangleWithLinearGradient(r, new Point2DF(0, 0), c1, new Point2DF(0, ClientRectangle.Bottom), c2);
        }
        /// <summary>
        /// Nothing is drawn in the foreground.
        /// </summary>
        public override void Draw()
        {
        }
    }
}
