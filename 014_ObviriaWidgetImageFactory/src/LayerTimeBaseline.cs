/*
 * Draws the hour axis along the bottom of the chart. When FIXED_WHITE_HOURS_BAR is checked it
 * first fills a 10-unit white strip. Outside legend mode it then draws one label per hour from the
 * projection's first date to its last, faded or hidden by the same hour-and-zoom rule that
 * LayerWind applies to its arrows. The label style follows the options: faded black text on the
 * white strip, faded white text in the BratavanGaldetraDesign, otherwise a short tick plus text.
 */
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.WidgetImageFactory {
    class LayerTimeBaseline : SurfoLayer {
        public LayerTimeBaseline(SurfoLayerGraphics canvas) :
            base(canvas) {
        }

        /// <summary>
        /// Color of both the tick and the label in the default design. It is drawn at full
        /// strength, so there the hour fade only decides whether an hour appears at all.
        /// </summary>
        readonly static GenColor TICK_AND_VALUE_COLOR_NON_GALDETRA = GenColor.Black;

        string _DayLabelFont = "Arial";
        float _DayLabelFontSize = 6;

        public override void Draw() {
            bool bratavanGaldetraDesign = _SurfoLayerGraphics.BratavanGaldetraDesign;
            bool fixedWhiteHoursBar = _SurfoLayerGraphics.Options.GetChecked(Obviria.BusinessObjects.SurfometerOptions.FIXED_WHITE_HOURS_BAR);
            // In a legend only the white strip can be drawn, so without FIXED_WHITE_HOURS_BAR this
            // layer adds nothing to a legend.
            if (IsLegend && !fixedWhiteHoursBar)
                return;

            SurfProjection projection = _SurfoLayerGraphics.SurfProjection;
            GenGraphics genGraphics = _SurfoLayerGraphics.GenGraphics;
            Rectangle2D clientRectangle = projection.ClientRectangle;
            SuperDate superDate = projection.FirstDate.MakeHourPile();

            if (fixedWhiteHoursBar) {
                Rectangle2D rectangleWhiteHoursBar = projection.ClientRectangle;
                Rectangle2D whiteHoursBar = new Rectangle2D(0, rectangleWhiteHoursBar.Bottom - 10, rectangleWhiteHoursBar.Width, 10);
                genGraphics.FillRectangle(whiteHoursBar, GenColor.White);
            }

            if (!IsLegend) {
                while (superDate <= projection.LastDate) {
                    System.DateTime date = superDate.LocalDate;
                    // Hours divisible by 3 always get 1. Other hours get (ZoomX - 1) / 2 clamped
                    // to 0..1, so at ZoomX 2 hour 4 is drawn at half strength, and at ZoomX 1 or
                    // less it is skipped.
                    float fadeHour = LayerWind.ComputeOpacityDependingOnHour(date.Hour, ZoomX);
                    if (fadeHour > 0) {
                        Point2DF positionPixel = new Point2DF(projection.ToScreenX(superDate), clientRectangle.Bottom);
                        Point2DF positionSubPixel = positionPixel + new Size2DF(0, -3);
                        string text = date.Hour.ToString();
                        Size2DF textSize = genGraphics.MeasureString(text, _DayLabelFont, _DayLabelFontSize, false);
                        // Drops a label whose centered text would run past the client width. For
                        // example, width 300, x 296 and text width 10 give 301, so that hour is
                        // skipped.
                        if ((positionSubPixel.X + (textSize.Width / 2.0f)) <= (clientRectangle.Width)) {
                            if (fixedWhiteHoursBar) {
                                GenColor white = GenColor.Black;
                                // The two fades combine: alpha is first scaled by the base class's
                                // visible-time-span ratio, then by the hour fade.
                                white = FadeColorDueToSmallWidth(GenColor.Black);
                                white = white.Fade(fadeHour);
                                genGraphics.DrawText(text, _DayLabelFont, _DayLabelFontSize, white, positionSubPixel, false, GenStringAlignment.Center, GenStringAlignment.Far);
                            }
                            else if (bratavanGaldetraDesign) {//inversion blanc et noir
                                GenColor white = GenColor.White;
                                white = FadeColorDueToSmallWidth(GenColor.White);
                                white = white.Fade(fadeHour);
                                genGraphics.DrawText(text, _DayLabelFont, _DayLabelFontSize, white, positionSubPixel, false, GenStringAlignment.Center, GenStringAlignment.Far);
                            }
                            else {
                                GenColor black = GenColor.Black;
                                black.Fade(fadeHour);
                                genGraphics.DrawLine(positionPixel, positionSubPixel, TICK_AND_VALUE_COLOR_NON_GALDETRA, 1);
                                genGraphics.DrawText(text, _DayLabelFont, _DayLabelFontSize, TICK_AND_VALUE_COLOR_NON_GALDETRA, positionSubPixel, false, GenStringAlignment.Center, GenStringAlignment.Far);
                            }
                        }
                    }
                    superDate = superDate.AddHours(1);
                }
            }
        }
    }
}
