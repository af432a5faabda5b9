/*
 * Splits a horizontal strip into side-by-side SurfProjection instances, each showing the same hour
 * range on successive days. The pixel scale is set at construction so that twice the hour range
 * fills the client width, which makes one day about half that width. GetProjections lays the days
 * out from the left edge, and the document size properties use the same scale. The TimeSpan
 * extensions do this arithmetic in total milliseconds.
 */
using System;
using System.Collections.Generic;
using Obviria.Core;
using ReefExplorer;

namespace Obviria.WidgetImageFactory
{
    public class MultiDaySurfProjection
    {
        SuperDate _FirstDay;
        int _NumberOfDays;
        HourMinMax _HourMinMax;
        Rectangle2D _ClientRectangle;
        TimeSpan _PixelScale;

        public MultiDaySurfProjection(SuperDate firstDay, int numberOfDays, Rectangle2D clientRectangle, HourMinMax hourMinMax)
        {
            _FirstDay = firstDay;
            _NumberOfDays = numberOfDays;
            _ClientRectangle = clientRectangle;
            _HourMinMax = hourMinMax;

            TimeSpan span = _HourMinMax.Duration;
            TimeSpan doubleSpan = span.Multiply(2.0);
            // E.g. a 12-hour range and width 800 give 24 h / 800, i.e. 108 s per pixel, so a day
            // spans 400 pixels.
            PixelScale = doubleSpan.Divide(clientRectangle.Width);
        }

        public List<SurfProjection> GetProjections(float resizeQuotient)
        {
            List<SurfProjection> result = new List<SurfProjection>();

            double x = _ClientRectangle.Left;

            // About half the client width, e.g. 400 for width 800.
            double pixelsPerDay = _HourMinMax.Duration.Divide(PixelScale);
            {
                for (int i = 0; i < _NumberOfDays; ++i)
                {
                    // Both edges come from the unscaled running x before dividing and truncating,
                    // so neighbouring rectangles share edges without gaps. E.g. quotient 2 with
                    // 400 per day gives 0–200, then 200–400.
                    int x2 = (int)((x + pixelsPerDay) / resizeQuotient);
                    int x1 = (int)(x / resizeQuotient);
                    int wid = x2 - x1;
                    Rectangle2D rect = new Rectangle2D(
                        x1,
                        (int)(_ClientRectangle.Top / resizeQuotient),
                        wid, //screenPixels per day
                        (int)(_ClientRectangle.Height / resizeQuotient));

                    SuperDate firstDay = _FirstDay.AddDays(i);
                    // Each projection receives the result of HandleEmptyness rather than the raw
                    // range.
                    HourMinMax hourRange = _HourMinMax.HandleEmptyness();

                    SurfProjection projection = new SurfProjection(rect, firstDay, hourRange);

                    result.Add(projection);
                    x += pixelsPerDay;
                }
            }

            return result;
        }

        public TimeSpan DocumentSizeTime
        {
            get
            {
                return _HourMinMax.Duration.Multiply(_NumberOfDays);
            }
        }

        public double DocumentSizePixel
        {
            get
            {
                // E.g. 12 h over 3 days is 36 h; divided by 108 s per pixel that gives 1200
                // pixels.
                return DocumentSizeTime.Divide(PixelScale);
            }
        }

        public TimeSpan PixelScale
        {
            get { return _PixelScale; }
            set { _PixelScale = value; }
        }
    }

    public static class DateTimeExtensionMethod
    {
        /// <summary>
        /// TimeSpan.FromMilliseconds throws OverflowException when the product exceeds the TimeSpan
        /// range.
        /// </summary>
        public static TimeSpan Multiply(this TimeSpan span, double val)
        {
            double spanVal = span.TotalMilliseconds * val;
            TimeSpan ret = TimeSpan.FromMilliseconds(spanVal);
            return ret;
        }

        public static TimeSpan Divide(this TimeSpan span, double val)
        {
            double spanVal = span.TotalMilliseconds / val;
            TimeSpan ret = TimeSpan.FromMilliseconds(spanVal);
            return ret;
        }

        /// <summary>
        /// The division is done in double, so a zero divisor yields infinity or NaN rather than an
        /// exception.
        /// </summary>
        public static double Divide(this TimeSpan span, TimeSpan other)
        {
            double ret = span.TotalMilliseconds / other.TotalMilliseconds;
            return ret;
        }
    }
}
