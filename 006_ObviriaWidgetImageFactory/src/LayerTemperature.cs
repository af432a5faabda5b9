/*
 * Draws a pair of coloured discs for each day of the projection, showing that day's maximum and
 * minimum air temperature, in one row placed relative to GraphTop. Draw checks its preconditions
 * once: weather is present, the canvas is not a legend, and an overall min/max exists. It then
 * calls DrawTemperaturesForSingleDay for every entry of Projection.DayList. Each of those calls
 * queries its own min/max over that day's local-midnight window. Both methods catch all
 * exceptions, so a failure leaves that part undrawn without any report.
 */
using System;
using Obviria.BusinessObjects;
using GenDrawing;

using Color = GenDrawing.GenColor;
using Obviria.Core;
using ReefExplorer;

namespace Obviria.WidgetImageFactory
{
    class LayerTemperature : SurfoLayer
    {
        /// <summary>
        /// Pixel offset of the thermometer from the left edge in single-day view; it is added to
        /// ClientRectangle.Left and LeftDeadBandWidth.
        /// </summary>
        private const int XLEFT_THERMOMETER = 15;
        WeatherItemFlow Weather { get; set; }
        /// <summary>
        /// Offset from the projection's client top; the discs' reference row sits 5 pixels below
        /// it.
        /// </summary>
        int GraphTop { get; set; }

        public LayerTemperature(SurfoLayerGraphics canvas, WeatherItemFlow weather, int graphTop)
            : base(canvas)
        {
            this.Weather = weather;
            this.GraphTop = graphTop;
        }

        public override void Draw()
        {
            try
            {
                if (Weather == null)
                    return;

                if (_SurfoLayerGraphics.IsLegend)
                    return;

                // With null for both bounds the whole flow is queried; this overall pair only
                // gates drawing and feeds the average below.
                var minMax = Weather.GetTemperatureMinMax(null, null);
                // If either overall value equals 666, nothing is drawn for any day.
                if (minMax.MinAirTemp == 666 || minMax.MaxAirTemp == 666)
                    return;

                // Average of the overall extremes, e.g. min 10 and max 20 give 15; it is handed to
                // every per-day call.
                double mediumTemperatureCelcius = (minMax.MinAirTemp + minMax.MaxAirTemp) / 2;

                foreach (SuperDate currentDay in Projection.DayList)
                {
                    DrawTemperaturesForSingleDay(currentDay, mediumTemperatureCelcius);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws one day's max and min discs; every day uses the same ordinate, so all days line up
        /// in one row.
        /// </summary>
        public void DrawTemperaturesForSingleDay(SuperDate jour, double mediumTemperatureCelcius)
        {
            UnfinishedCode.DatesUtcLocal("SUPERDAY");

            try
            {
                // E.g. client top 0 and GraphTop 100 give a reference row at y 105.
                int ordonnee = Projection.ClientRectangle.Top + this.GraphTop + 5;

                SuperDate jourMin, jourMax;
                jourMin = jour.LocalMidnight;
                // The day window runs from local midnight up to, but not including, the next
                // local midnight, and is queried in UTC.
                jourMax = jourMin.AddDays(1);
                // Ending one tick before the next local midnight keeps the query from reaching
                // into the following day.
                var minMax = Weather.GetTemperatureMinMax(jourMin.UtcDate, jourMax.UtcDate.AddTicks(-1));
                if (minMax.MinAirTemp != 666 && minMax.MaxAirTemp != 666)
                {
                    double temperatureMin = minMax.MinAirTemp;
                    double temperatureMax = minMax.MaxAirTemp;

                    float X;
                    // In multi-day view the discs are centred on the day's local noon; in
                    // single-day view they sit at a fixed left position.
                    if (!Projection.IsSingleDay)
                    {
                        X = Projection.ToScreenX(jour.LocalMidnight + new TimeSpan(12, 0, 0));
                    }
                    else
                    {
                        X = XLEFT_THERMOMETER + Projection.ClientRectangle.Left + LeftDeadBandWidth;
                    }

                    //coordonees du pictogramme thermometre
                    {
                        var imageTermometer = ResourceBitmaps.Get("thermomètre-agrandi-50.png");

                        // A 1x1 rectangle at (X, ordonnee), inflated by 10 on each side, gives the
                        // disc bounds centred on X.
                        var endrectOverlay = new Rectangle2DF(new Point2DF(X, ordonnee), new Size2DF(1, 1));

                        endrectOverlay.Inflate(10, 10);
                        var rectbackground = endrectOverlay;
                        rectbackground.Inflate(2, 2);

                        Size2D imageSize = imageTermometer.Size;

                        //Le rectangle contenant le picto thermoètre
                        var pictoPos = new Rectangle2DF(
                            X - imageSize.Width / 2f,
                            ordonnee,
                            imageSize.Width,
                            imageSize.Height);

                        //coordonées des valeurs de températures
                        float Y = ordonnee + imageSize.Height / 2f;

                        // Both colours come from the same colour server with 100 as second
                        // argument; the max colour fills the upper disc and the min colour the
                        // lower one.
                        Color upColor = TemperatureColorServer.GetAirTemperatureColor((float)temperatureMax, 100);
                        Color downColor = TemperatureColorServer.GetAirTemperatureColor((float)temperatureMin, 100);
                        Color textColor = Color.Black;

                        // In the BratavanMarquesDesign the disc colours and the text colour all
                        // pass through FadeColorDueToSmallWidth.
                        if (_SurfoLayerGraphics.BratavanMarquesDesign)
                        {
                            upColor = FadeColorDueToSmallWidth(upColor, true);
                            downColor = FadeColorDueToSmallWidth(downColor, true);
                            textColor = FadeColorDueToSmallWidth(textColor, true);
                        }

                        // The upper disc is positioned from Y, the thermometer image's vertical
                        // midpoint, with the int cast snapping to whole pixels. E.g. ordonnee 105
                        // and a 50-pixel-tall image give Y 130, so the upper disc is offset to 112
                        // and the lower one to 135.
                        endrectOverlay.Y = (int)(Y - 18f);
                        Graphics.FillEllipse(endrectOverlay, upColor);
                        // The text box is the disc grown by 2 per side and raised 1 pixel, so the
                        // label centres slightly above the disc centre.
                        rectbackground = endrectOverlay;
                        rectbackground.Inflate(2, 2);
                        rectbackground.Offset(0, -1);
                        // The int cast truncates toward zero, e.g. 17.8 prints "17°" and -2.6
                        // prints "-2°".
                        Graphics.DrawText(((int)temperatureMax).ToString() + "°", CharteGraphique.FontName, 9f, textColor, rectbackground, false, GenStringAlignment.Center, GenStringAlignment.Center, false);

                        endrectOverlay.Y = (int)(Y + 5);
                        Graphics.FillEllipse(endrectOverlay, downColor);
                        rectbackground = endrectOverlay;
                        rectbackground.Inflate(2, 2);
                        rectbackground.Offset(0, -1);
                        Graphics.DrawText(((int)temperatureMin).ToString() + "°", CharteGraphique.FontName, 9f, textColor, rectbackground, false, GenStringAlignment.Center, GenStringAlignment.Center, false);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
