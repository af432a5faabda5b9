/*
 * Writes local hour numbers along the projection's bottom edge, one per hour from the first date
 * to the last. Whether a label shows follows the same hour/zoom opacity rule that LayerWind uses
 * for its arrows. An option adds a fixed white bar under the labels; with it the layer also runs
 * on legend canvases, where only the bar is painted. The label colour, and whether a tick line is
 * drawn, depend on the bar option and the BratavanMarquesDesign flag.
 */
using System;
using Obviria.BusinessObjects;
using Obviria.Core;
using GenDrawing;
using Obviria.Core;
using SkiaSharp;
using Color = GenDrawing.GenColor;

namespace Obviria.WidgetImageFactory
{
    class LayerTimeBaseline : SurfoLayer
    {
        public LayerTimeBaseline(SurfoLayerGraphics canvas)
            : base(canvas)
        {
        }

        /// <summary>
        /// Height in pixels of the optional white bar along the projection's bottom.
        /// </summary>
        public const int HoursBarHeight = 10;

        public override void Draw()
        {
            var Marquesdesign = _SurfoLayerGraphics.BratavanMarquesDesign;

            bool fixedWhiteHoursBar = _SurfoLayerGraphics.Options.GetCheckedAsBool(SurfometerOptions.FIXED_WHITE_HOURS_BAR);

            // Legend canvases are skipped unless the white bar is wanted, and even then they get
            // only the bar.
            if (this.IsLegend && !fixedWhiteHoursBar)
                return;

            string font = "Arial";
            int fontsize = 6;
            SurfProjection projection = _SurfoLayerGraphics.SurfProjection;
            GenGraphics g = _SurfoLayerGraphics.GenGraphics;

            Rectangle2D r = projection.ClientRectangle;
            SuperDate t = projection.FirstDate.MakeHourPile();

            if (fixedWhiteHoursBar)
            {
                Rectangle2D rect = projection.ClientRectangle;
                // The bar spans x from 0 to the rectangle's width, not from its Left, and ends at
                // its Bottom.
                Rectangle2D fixedWhiteHoursBarRect = new Rectangle2D(0, rect.Bottom - HoursBarHeight, rect.Width, HoursBarHeight);
                g.FillRectangle(fixedWhiteHoursBarRect, Color.White);
            }

            if (!this.IsLegend)
            {
                // The bound is inclusive, so an hour equal to LastDate still gets a label.
                while (t <= projection.LastDate)
                {
                    DateTime tLocal = t.LocalDate;

                    {
                        // Hours divisible by 3 always show; other hours appear only once ZoomX
                        // exceeds 1.
                        float opacity = LayerWind.ComputeOpacityDependingOnHour(tLocal.Hour, this.ZoomX);
                        if (opacity > 0)
                        {
                            // The tick runs from the projection bottom to 3 pixels above it; the
                            // text is anchored at the tick top with far vertical alignment, so it
                            // sits above the tick.
                            Point2DF tickBottom = new Point2DF(projection.ToScreenX(t), r.Bottom);

                            Point2DF tickTop = tickBottom + new Size2DF(0, -3);
                            string text = tLocal.Hour.ToString();

                            Size2DF size = g.MeasureString(text, font, fontsize, false);
                            Size2DF halfSize = size / 2;
                            // A label whose right half would pass r.Width is skipped; the test
                            // compares against the width, not r.Right.
                            if (tickTop.X + halfSize.Width <= r.Width)
                            {
                                // The white-bar option takes precedence over the design flag; only
                                // the last branch draws a tick line, using
                                // TICK_AND_VALUE_COLOR_NON_MARQUES for both line and text.
                                if (fixedWhiteHoursBar)
                                {
                                    Color col = FadeColorDueToSmallWidth(Color.Black, true);
                                    col = col.Fade(opacity);
                                    g.DrawText(text, font, fontsize, col, tickTop, false, GenStringAlignment.Center, GenStringAlignment.Far);
                                }
                                else if (Marquesdesign)
                                {
                                    Color col = FadeColorDueToSmallWidth(Color.White, true);
                                    col = col.Fade(opacity);
                                    g.DrawText(text, font, fontsize, col, tickTop, false, GenStringAlignment.Center, GenStringAlignment.Far);
                                }
                                else
                                {
                                    Color col = Color.Black;
                                    col.Fade(opacity);
                                    g.DrawLine(tickBottom, tickTop, TICK_AND_VALUE_COLOR_NON_MARQUES, 1, false, false);
                                    g.DrawText(text, font, fontsize, TICK_AND_VALUE_COLOR_NON_MARQUES, tickTop, false, GenStringAlignment.Center, GenStringAlignment.Far);
                                }
                            }
                        }
                    }
                    t = t.AddHours(1);
                }
            }
        }

        static readonly Color TICK_AND_VALUE_COLOR_NON_MARQUES = Color.Black;
    }
}
