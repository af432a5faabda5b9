/*
 * Maps one day's time window and swell heights onto pixel positions inside a client rectangle, for
 * drawing a surf chart. The constructor fixes the window from the first day's local midnight plus
 * the start and end hours. The X methods then place a UTC time linearly across the rectangle's
 * width. The Y method converts a swell height through a piecewise-linear table that the static
 * constructor builds once, so every instance shares the same height curve. PixelSpan, GetSpan and
 * DayList derive time spans and day starts from that same window.
 */
using System;
using System.Collections.Generic;

using Obviria.Core;


namespace Obviria.WidgetImageFactory
{
    public class SurfProjection
    {
        /// <summary>
        /// Breakpoints of the height curve, in ascending H; ToScreenY depends on this order because
        /// it scans from the end.
        /// </summary>
        static List<ProjPos> pp = new List<ProjPos>();

        /// <summary>
        /// Pixels kept free at the top; ToScreenY spreads the curve only over the height left after
        /// header and footer.
        /// </summary>
        public int HeaderHeight { get; set; }
        public int FooterHeight { get; set; }

        public Rectangle2D  ClientRectangle { get; set; }
        public SuperTimeZone TimeZoneInfo { get;  private set; }

        public SuperDate FirstDay { get;  private set; }

        public HourMinMax Hours { get; private set; }

        public SuperDate FirstDate { get;  private set; }

        public SuperDate LastDate { get; private set; }

        public SurfProjection(Rectangle2D r, SuperDate firstDay,  HourMinMax hours)
        {
            HeaderHeight = 30;
            FooterHeight = 0;

            ClientRectangle = r;
            FirstDay = firstDay;
            Hours = hours;
            TimeZoneInfo = firstDay.TimeZone;


            // With hours 7 and 22 the window runs 07:00 to 22:00 local; a window that is empty,
            // reversed or longer than a day throws.
            FirstDate = FirstDay.LocalMidnight.AddHours(Hours.StartHour);
            LastDate =  FirstDay.LocalMidnight.AddHours(Hours.EndHour);

            if (LastDate <= FirstDate)
                throw new Exception();

            if (LastDate > FirstDate.AddDays(1))
                throw new Exception();

        }

        public bool IsSingleDay
        {
            get
            {
                // True when the window spans at most 24 hours in UTC; IsSingleFullDay further
                // requires more than 20 hours.
                if (LastDate.UtcDate - FirstDate.UtcDate <= new TimeSpan(1, 0, 0, 0))
                    return true;
                return false;
            }
        }

        public bool IsSingleFullDay
        {
            get
            {
                if (!IsSingleDay) return false;

                if (LastDate.UtcDate - FirstDate.UtcDate > new TimeSpan(20, 0, 0 ))
                    return true;
                return false;
            }
        }


        public Point2DF ToScreen( SuperDate date, float swellHeight)
        {
            return ToScreen(date.UtcDate, swellHeight);
        }

        /// <summary>
        /// Pairs a swell height with the point's height above the chart bottom, as a percentage of
        /// the usable height.
        /// </summary>
        struct ProjPos
        {
            public float H;

            public float YPix;

            public ProjPos(float h, float y)
            {
                H = h;
                YPix = y;
            }
        }

        static SurfProjection()
        {
            pp.Add(new ProjPos(0.0f, 0));
            pp.Add(new ProjPos(2.5f, 66.66f));
            pp.Add(new ProjPos(4f, 88.88f));
            pp.Add(new ProjPos(8f, 100f));
            pp.Add(new ProjPos(12f, 111f));
        }

        public Point2DF ToScreen(DateTime date, float swellHeight)
        {
            float x = ToScreenX(date);
            float h = ToScreenY(swellHeight);
            return new Point2DF(x, h);
        }

        public float ToScreenX(DateTime date)
        {
            // Elapsed fraction of the window times width: in a 07:00–22:00 window, 10:00 gives
            // 3/15 = 0.2, so x = Left + 0.2 × Width; times outside the window fall outside the
            // rectangle.
            float f = (float)((date - FirstDate.UtcDate).TotalMilliseconds / (LastDate.UtcDate - FirstDate.UtcDate).TotalMilliseconds);

            return ClientRectangle.Left+ f * ClientRectangle.Width;

        }

        public float ToScreenX(SuperDate date)
        {
            float f = (float)((date.UtcDate - FirstDate.UtcDate).TotalMilliseconds / (LastDate.UtcDate - FirstDate.UtcDate).TotalMilliseconds);

            return ClientRectangle.Left + f * ClientRectangle.Width;

        }


        /// <summary>
        /// retourne une timespan équivalente à un pixel
        /// par commodité , on pourrait retourner le ms///
        /// </summary>
        public TimeSpan PixelSpan
        {
            get
            {
                // Window length in seconds divided by width: 15 hours over 113 pixels is 54000 /
                // 113, about 478 seconds per pixel.
                return  TimeSpan.FromSeconds((LastDate.UtcDate - FirstDate.UtcDate).TotalSeconds / ClientRectangle.Width);
            }
        }

        public TimeSpan GetSpan(float pixelWidth)
        {
            return TimeSpan.FromSeconds((LastDate.UtcDate - FirstDate.UtcDate).TotalSeconds / ClientRectangle.Width * pixelWidth);
        }
        public  float ToScreenY(float swellHeight)
        {
            int i;

            // Finds the last breakpoint not above swellHeight, then steps one further so (i-1, i)
            // brackets the value; at or above 12 i stays on the last entry, extrapolating the
            // final segment, so 16 gives 100 + 2 × 11 = 122 percent.
            for (i = pp.Count - 1; i >= 0; i--)
            {
                if (swellHeight >= pp[i].H)
                    break;
            }

            if (i < pp.Count-1)
                i++;

            // For 3 the scan stops at H 2.5 and i moves to H 4, so ppper = 0.5 / 1.5 ≈ 0.333 and
            // YPixFromBot ≈ 66.66 + 0.333 × 22.22 ≈ 74.07.
            float ppper = (swellHeight - pp[i - 1].H) / (pp[i].H - pp[i - 1].H);
            float YPixFromBot = pp[i - 1].YPix + ppper * (pp[i].YPix - pp[i - 1].YPix);

            // With Bottom 300, Height 300, header 30 and footer 0, 74.07 percent gives 300 −
            // 0.7407 × 270 ≈ 100.
            return -FooterHeight+ ClientRectangle.Bottom - YPixFromBot / 100 * (ClientRectangle.Height -  (HeaderHeight+FooterHeight));
        }

        public Point2DF[] ToScreen(List<DatedPoint> points)
        {
            // One output point per input, in list order, with Date on X and Y as swell height.
            Point2DF[] fff = new Point2DF[points.Count];

            int i = 0;
            foreach (DatedPoint p in points)
            {
                fff[i++] = ToScreen(p.Date, p.Y);
            }

            return fff;
        }

        public List<SuperDate> DayList
        {
            get
            {
                List<SuperDate> ll = new List<SuperDate>();

                var counter = FirstDate;

                // Adds FirstDate plus whole days, at most nine, stopping at the first whose local
                // midnight is at or after LastDate; a window ending before the next midnight lists
                // only FirstDate.
                for (int i=0;i < 9;i++ )
                {
                    var up = FirstDate.AddDays(i);
                    if (up.LocalMidnight >= LastDate)
                        break;

                    ll.Add(up);

                }

                return ll;
            }
        }

    }
}
