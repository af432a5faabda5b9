/*
 * Draws wave height values as small filled discs, centered horizontally on the grid-line heights.
 * They appear only in legend mode, and only up to just above the largest mixed swell height.
 */
using System;
using System.Collections.Generic;
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.WidgetImageFactory {
    class LayerWaveHeightLegendValues : SurfoLayer {

        private float _MaxTopSwell;

        public LayerWaveHeightLegendValues(SurfoLayerGraphics canvas, Swell mixedSwell) :
            base(canvas) {

            // A null swell leaves the maximum at 0, which hides every value.
            this._MaxTopSwell = mixedSwell != null ? mixedSwell.GetSwellHeightMaximum() : 0;
        }

        public override void Draw() {
            // Outside a legend the stored maximum is overwritten with 0, so nothing is drawn.
            if (!_SurfoLayerGraphics.IsLegend)
                this._MaxTopSwell = 0;
            DrawWaveHeightsLines(_SurfoLayerGraphics.GenGraphics, _SurfoLayerGraphics.SurfProjection, this._MaxTopSwell, _SurfoLayerGraphics.BratavanGaldetraDesign);
        }

        private void DrawWaveHeightsLines(
            GenGraphics genGraphics,
            SurfProjection projection, float maxHeight,
            bool bratavanGaldetraDesign) {

            Rectangle2D clientRectangle = projection.ClientRectangle;

            List<(float wht, float y)> values = LayerWaveHeightGridLines.GetLinesY(projection);
            (float wht, float y)? previous = null;
            foreach ((float wht, float y) in values) {

                bool display = true;

                // Hides 5, 6 and 7 but keeps 4 and 8.
                if (wht > 4 && wht < 8)
                    display = false;
                // A height is shown only while the previous height in the list is at or below the
                // maximum, so exactly one label above the maximum appears. With a maximum of 1.2,
                // the values 0.5, 1.0 and 1.5 show, and 2.0 is the first one hidden.
                if (previous.HasValue) {
                    if (previous.Value.wht > maxHeight)
                        display = false;
                }

                if (maxHeight == 0)
                    display = false;


                string txt = string.Format("{0}", RoundValue(wht));
                if (display) {
                    int sizeBall = 10;
                    // A zero-size rectangle at the horizontal middle is inflated by 10 on each
                    // side, giving a 20-unit disc, and then shifted by the client Left. Inflating
                    // by 2 more gives the box the text is centered in.
                    Rectangle2DF rectangle = new Rectangle2DF(new Point2DF((int)clientRectangle.Width / 2.0f, y), new Size2DF(0, 0));
                    rectangle.Inflate(sizeBall, sizeBall);
                    rectangle.Offset(clientRectangle.Left, 0);

                    GenColor lineColor = GenColor.FromArgb(100, GenColor.White);
                    GenColor textColor = GenColor.FromArgb(255, 20, 20, 20);

                    genGraphics.FillEllipse(rectangle, lineColor);
                    rectangle.Inflate(2, 2);

                    int smallFontSize = 9;
                    // Fractional heights such as 1.5 use the smaller font size.
                    if ((wht % 1.0f) != 0)
                        smallFontSize = 8;

                    genGraphics.DrawText(txt, "Arial", smallFontSize, textColor, rectangle, true, GenStringAlignment.Center, GenStringAlignment.Center, false);
                }
                previous = (wht, y);
            }
        }

        private static double RoundValue(double value) {
            return Math.Round(value, 2);
        }
    }
}
