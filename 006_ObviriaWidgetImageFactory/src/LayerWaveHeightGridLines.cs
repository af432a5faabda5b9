/*
 * Draws horizontal grid lines across the projection at fixed wave heights. It also exposes the
 * height-to-screen-Y table that LayerWaveHeightLegendValues uses, so the labels line up with the
 * lines.
 */
using System.Collections.Generic;
using GenDrawing;
using System.Linq;
using Obviria.Core;

namespace Obviria.WidgetImageFactory
{
    class LayerWaveHeightGridLines : SurfoLayer
    {
        public LayerWaveHeightGridLines(SurfoLayerGraphics canvas)
            : base(canvas)
        {
        }

        public override void Draw()
        {
            DrawWaveHeightsLines(_SurfoLayerGraphics.GenGraphics, _SurfoLayerGraphics.SurfProjection, _SurfoLayerGraphics.BratavanMarquesDesign);
        }

        /// <summary>
        /// Returns (height, screen Y) pairs for twelve heights in ascending order: steps of 0.5 up
        /// to 4, then steps of 1 up to 8.
        /// </summary>
        static public List<(float, float)> GetLinesY(SurfProjection projection)
        {
            return new float[] { 0.5f, 1, 1.5f, 2, 2.5f, 3, 3.5f, 4, 5, 6, 7, 8 }.Select(wht =>
            {
                return (wht, projection.ToScreenY(wht));
            }).ToList();
        }


        void DrawWaveHeightsLines(GenGraphics genGraphics, SurfProjection projection, bool bratavanMarquesDesign)
        {
            Rectangle2D r = projection.ClientRectangle;

            var linesY = GetLinesY(projection);
            foreach (var line in linesY)
            {
                float y = line.Item2;

                // By default lines are black at alpha 50 and 1 pixel wide; the
                // BratavanMarquesDesign uses white at alpha 100 and width 0.5.
                GenColor colorGrid = GenColor.FromArgb(50, GenColor.Black);
                float width = 1;
                if (bratavanMarquesDesign)
                {
                    colorGrid = GenColor.FromArgb(100, GenColor.White);
                    width = 0.5f;
                }


                {
                    genGraphics.DrawLine(new Point2DF(r.Left, y), new Point2DF(r.Right, y), colorGrid, width, false, false);
                }
            }
        }
    }
}
