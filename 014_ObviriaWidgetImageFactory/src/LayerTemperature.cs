/*
 * Draws daily minimum and maximum air-temperature badges in a row near the top of the chart, and
 * draws nothing in legend mode. Draw checks the whole weather flow's range once. For every day in
 * Projection.DayList it calls DrawTemperaturesForSingleDay, which queries that day's local
 * midnight-to-midnight range. That method paints a maximum disc above a minimum disc, each
 * coloured by TemperatureColorServer. Failures are swallowed both per day and for the whole pass.
 */
using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Core;
using System;

namespace Obviria.WidgetImageFactory
{
    internal class LayerTemperature : SurfoLayer
    {
        /// <summary>
        /// graphTop is an offset from the client rectangle's top that sets the badge row's y.
        /// </summary>
        public LayerTemperature(SurfoLayerGraphics canvas, WeatherItemFlow weather, int graphTop) : base(canvas)
        {
            Weather = weather;
            GraphTop = graphTop;
        }
        private WeatherItemFlow Weather { get; set; }
        private int GraphTop { get; set; }

        public override void Draw()
        {
            try
            {
                if (Weather == null)
                {
                    return;
                }
                if (_SurfoLayerGraphics.IsLegend)
                {
                    return;
                }
                var temp = Weather.GetTemperatureMinMax(null, null);
                // If either bound of the overall range equals 666, nothing is drawn. The same test
                // skips single days below.
                if (temp.Item1 == 666 || temp.Item2 == 666)
                {
                    return;
                }
                var mediumTemperatureCelcius = (temp.Item1 + temp.Item2) / 2;
                foreach (SuperDate jour in Projection.DayList)
                {
                    DrawTemperaturesForSingleDay(jour, mediumTemperatureCelcius);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Badges are centred at local noon of the day. For a single-day projection they sit 15 px
        /// past the left dead band instead.
        /// </summary>
        public void DrawTemperaturesForSingleDay(SuperDate jour, double mediumTemperatureCelcius)
        {
            UnfinishedCode.DatesUtcLocal("SUPERDAY");
            try
            {
                var y = Projection.ClientRectangle.Top + GraphTop + 5;
                var startDay = jour.LocalMidnight;
                var endDay = startDay.AddDays(1);
                var temp = Weather.GetTemperatureMinMax(startDay.UtcDate, endDay.UtcDate);
                if (temp.Item1 != 666 && temp.Item2 != 666)
                {
                    var tMin = temp.Item1;
                    var tMax = temp.Item2;
                    float screenMiddleDayX;
                    if (!Projection.IsSingleDay)
                    {
                        screenMiddleDayX = (float)Projection.ToScreenX(jour.LocalMidnight + new TimeSpan(12, 0, 0));
                    }
                    else
                    {
                        screenMiddleDayX = 15 + Projection.ClientRectangle.Left + LeftDeadBandWidth;
                    }
                    var rectBlack = new Rectangle2DF(new Point2DF(screenMiddleDayX, y), new Size2DF(1, 1));
                    rectBlack.Inflate(10, 10);
                    var rectWhite = rectBlack;
                    rectWhite.Inflate(2, 2);
                    // Only the bitmap's height is used, to set a centre line for the badges. A
                    // missing bitmap throws, and the catch then skips this day.
                    var thermometreCenterAreaSize = ResourceBitmaps.Get("thermomètre-agrandi-50.png").Size;
                    var thermometreCenterAreaY = y + thermometreCenterAreaSize.Height / 2f;
                    var maxColor = TemperatureColorServer.GetAirTemperatureColor((float)tMax, 100);
                    var minColor = TemperatureColorServer.GetAirTemperatureColor((float)tMin, 100);
                    var textColor = GenColor.Black;
                    if (_SurfoLayerGraphics.MeldeTiaDesign)
                    {
                        maxColor = FadeColorDueToSmallWidth(maxColor, true);
                        minColor = FadeColorDueToSmallWidth(minColor, true);
                        textColor = FadeColorDueToSmallWidth(textColor, true);
                    }

                    // The maximum disc's top is 18 px above the centre line and the minimum disc's
                    // top is 5 px below it.
                    rectBlack.Y = (int)(thermometreCenterAreaY - 18);
                    Graphics.FillEllipse(rectBlack, maxColor);
                    rectWhite = rectBlack;
                    rectWhite.Inflate(2, 2);
                    // The text box is slightly larger than the disc and 1 px higher. Values are
                    // truncated, so 21.8 shows "21°" and −3.7 shows "-3°".
                    rectWhite.Offset(0, -1);
                    Graphics.DrawText(((int)tMax).ToString() + "°", CharteGraphique.FontName, 9, textColor, rectWhite, false, GenStringAlignment.Center, GenStringAlignment.Center, false);

                    rectBlack.Y = (int)(thermometreCenterAreaY + 5);
                    Graphics.FillEllipse(rectBlack, minColor);
                    rectWhite = rectBlack;
                    rectWhite.Inflate(2, 2);
                    rectWhite.Offset(0, -1);
                    Graphics.DrawText(((int)tMin).ToString() + "°", CharteGraphique.FontName, 9, textColor, rectWhite, false, GenStringAlignment.Center, GenStringAlignment.Center, false);
                }
            }
            catch
            {
            }
        }
    }
}
