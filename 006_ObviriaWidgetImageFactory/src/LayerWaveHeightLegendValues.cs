/*
 * Draws the wave-height values inside small white discs, centred horizontally in the projection at
 * the grid lines' Y positions. Labels appear only on legend canvases: Draw zeroes the stored
 * maximum otherwise, and a zero maximum hides every label. The stored swell maximum limits how far
 * up the labels go.
 */
using System;
using GenDrawing;
using GenDrawing;
using SkiaSharp;
using Obviria.BusinessObjects;
using GenDrawing;
using ReefExplorer;

namespace Obviria.WidgetImageFactory
{
    using Color = global::GenDrawing.GenColor;
    using System;
    using Obviria.Core;
    using Obviria.Core;


    class LayerWaveHeightLegendValues : SurfoLayer
    {
        float _MaxTopSwell;
        public LayerWaveHeightLegendValues(SurfoLayerGraphics canvas, Swell mixedSwell)
            : base(canvas)
        {
            // No swell gives a maximum of 0, so no label is drawn.
            _MaxTopSwell = mixedSwell != null ? mixedSwell.GetSwellHeightMaximum() : 0;
        }

        public override void Draw()
        {
            // This overwrites the field, so after one draw on a non-legend canvas the instance
            // keeps 0 for all later draws.
            if (!_SurfoLayerGraphics.IsLegend)
                _MaxTopSwell = 0;

            DrawWaveHeightsLines(_SurfoLayerGraphics.GenGraphics, _SurfoLayerGraphics.SurfProjection, _MaxTopSwell, _SurfoLayerGraphics.BratavanMarquesDesign);
        }

        double RoundValue(double value)
        {
            return Math.Round(value, 2);
        }


        void DrawWaveHeightsLines(GenGraphics genGraphics, SurfProjection projection, float maxHeight, bool bratavanMarquesDesign)
        {
            Rectangle2D r = projection.ClientRectangle;

            var linesY = LayerWaveHeightGridLines.GetLinesY(projection);

            (float, float)? lastLine = null;

            foreach (var line in linesY)
            {
                float labelHauteur = line.Item1;
                float y = line.Item2;

                bool draw = true;

                // Heights 5, 6 and 7 never get a label; 4 and 8 can.
                if (labelHauteur > 4 && labelHauteur < 8)
                    draw = false;

                // A label is hidden once the previous height exceeds the maximum, so the first
                // height above the maximum is still labelled. E.g. with max 2.2, 2.5 is drawn
                // because 2 ≤ 2.2, but 3 is not because 2.5 > 2.2; 0.5 has no predecessor and
                // passes this test.
                if (lastLine != null)
                {
                    if (lastLine.Value.Item1 > maxHeight)
                        draw = false;
                }

                if (maxHeight == 0)
                    draw = false;


                // The value is rounded to 2 decimals and formatted with the current culture, e.g.
                // "0.5" or "1".
                string labelValue = string.Format("{0}", RoundValue(labelHauteur));

                if (draw)
                {
                    int margin = 10;

                    Rectangle2DF rect;
                    {
                        int width = r.Width;
                        // A zero-size rectangle at the horizontal centre, inflated by 10, gives a
                        // 20-pixel disc around (width/2, y), then shifted by r.Left.
                        rect = new Rectangle2DF(new Point2DF((float)(width) / 2, y), new Size2DF(0, 0));
                        rect.Inflate(margin, margin);
                        rect.Offset(r.Left, 0);
                        Color bkColor = GenColor.FromArgb(100, GenColor.White);
                        Color txtColor = GenColor.FromArgb(255, 20, 20, 20);

                        genGraphics.FillEllipse(rect, bkColor);
                        rect.Inflate(2, 2);

                        {
                            int labelFontSize = 9;
                            // Fractional heights use font size 8 and whole heights size 9.
                            if (labelHauteur % 1 != 0)
                                labelFontSize = 8;

                            genGraphics.DrawText(labelValue, "Arial", labelFontSize, txtColor,
                                rect, true, GenStringAlignment.Center, GenStringAlignment.Center);
                        }
                    }
                }

                lastLine = line;
            }
        }
    }
}
