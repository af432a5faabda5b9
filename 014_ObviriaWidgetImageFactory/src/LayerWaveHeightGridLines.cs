/*
 * Draws a horizontal line across the client area at each of a fixed set of wave heights, mapped to
 * screen Y through the projection. The legend value layer reuses the same heights so that its
 * labels sit on these lines.
 */
using System.Collections.Generic;
using System.Linq;
using GenDrawing;
using Obviria.Core;

namespace Obviria.WidgetImageFactory {
    class LayerWaveHeightGridLines : SurfoLayer {
        public LayerWaveHeightGridLines(SurfoLayerGraphics canvas) :
            base(canvas) {
        }

        public override void Draw() {
            DrawWaveHeightsLines(_SurfoLayerGraphics.GenGraphics, _SurfoLayerGraphics.SurfProjection, _SurfoLayerGraphics.BratavanGaldetraDesign);
        }

        public static List<(float, float)> GetLinesY(SurfProjection projection) {
            // Heights step by 0.5 up to 4, then by 1 up to 8. The legend layer depends on this
            // ascending order.
            float[] values = new float[]{ 0.5f, 1.0f, 1.5f, 2.0f, 2.5f, 3.0f, 3.5f, 4.0f, 5.0f, 6.0f, 7.0f, 8.0f };
            return values.Select(wht => (wht, projection.ToScreenY(wht))).ToList();
        }

        private void DrawWaveHeightsLines(GenGraphics genGraphics, SurfProjection projection, bool bratavanGaldetraDesign) {
            Rectangle2D clientRectangle = projection.ClientRectangle;

            foreach ((float wht, float y) in GetLinesY(projection)) {

                // The default is a faint black 1-unit line with alpha 50. The
                // BratavanGaldetraDesign uses a thinner, brighter white line instead.
                GenColor lineColor = GenColor.FromArgb(50, GenColor.Black);
                float lineWidth = 1f;

                if (bratavanGaldetraDesign) {
                    lineColor = GenColor.FromArgb(100, GenColor.White);
                    lineWidth = 0.5f;
                }
                genGraphics.DrawLine(new Point2DF(clientRectangle.Left, y), new Point2DF(clientRectangle.Right, y), lineColor, lineWidth);
            }
        }
    }
}
