using System;
using System.Collections.Generic;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreUnits;

namespace Obviria.WidgetImageFactory
{
	/// <summary>
	/// Maps time to X and swell height to Y inside ClientRectangle, between the header at the top
	/// and the footer at the bottom.
	/// </summary>
	public class SurfProjection
	{
		public SurfProjection(Rectangle2D r, SuperDate firstDay, HourMinMax hours)
		{
			HeaderHeight = 30;
			FooterHeight = 0;
			ClientRectangle = r;

			FirstDay = firstDay;
			Hours = hours;

			TimeZoneInfo = firstDay.TimeZone;

			FirstDate = FirstDay.LocalMidnight.AddHours(Hours.StartHour);
			LastDate = FirstDay.LocalMidnight.AddHours(Hours.EndHour);

            

			// The window must be non-empty and at most one day long, else construction throws.
			if (LastDate <= FirstDate)
				throw new Exception();

			if (LastDate > FirstDate.AddDays(1))
				throw new Exception();
		}

		public bool IsSingleDay
		{
			get
			{
				if (LastDate.UtcDate - FirstDate.UtcDate <= TimeSpan.FromDays(1.0))
					return true;
				return false;
			}
		}

		public bool IsSingleFullDay
		{
			get
			{
				if (IsSingleDay == false)
					return false;

				if (LastDate.UtcDate - FirstDate.UtcDate > TimeSpan.FromHours(20))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Client rectangle where the graph is drawn, in pixels, on the screen
		/// </summary>
		public Rectangle2D ClientRectangle { get; set; }

		/// <summary>
		/// Time zone for dates
		/// </summary>
		public SuperTimeZone TimeZoneInfo { get; private set; }

		/// <summary>
		/// First day of our meter
		/// </summary>
		public SuperDate FirstDay
		{
			get;
			private set;
		}

		/// <summary>
		/// Hours of all the days we are drawing in the meter
		/// </summary>
		public HourMinMax Hours
		{
			get;
			private set;
		}

		/// <summary>
		/// First date of our meter
		/// </summary>
		public SuperDate FirstDate { get; private set; }

		/// <summary>
		/// Last date of our meter
		/// </summary>
		public SuperDate LastDate { get; private set; }

		public Point2DF ToScreen(SuperDate date, float swellHeight)
		{
			return ToScreen(date.UtcDate, swellHeight);
		}

		struct ProjPos
		{
			public ProjPos(float h, float y)
			{
				this.H = h;
				this.YPix = y;
			}

			public float H; // en mètres
			public float YPix; // en pixels
		}

		static List<ProjPos> heightScaleBreakpoints = new List<ProjPos>();

		/// <summary>
		/// Piecewise-linear height scale: heights are in metres and Y is in percent of the graph
		/// height, so small swells get more room; e.g. 2.5 m is 66.66 % while 8 m is only 100 %.
		/// </summary>
		static SurfProjection()
		{
			heightScaleBreakpoints.Add(new ProjPos(0.0f, 0));
			heightScaleBreakpoints.Add(new ProjPos(2.5f, 66.66f));
			heightScaleBreakpoints.Add(new ProjPos(4.0f, 88.88f));
			heightScaleBreakpoints.Add(new ProjPos(8.0f, 100));
            heightScaleBreakpoints.Add(new ProjPos(12.0f , 111f));
            
        }

        #region PROJECTION

        public Point2DF ToScreen(DateTime date, float swellHeight)
		{
			float x = ToScreenX(date);
			float y = ToScreenY(swellHeight);

			return new Point2DF(x, y);
		}

		public float ToScreenX(DateTime date)
		{
			// Fraction of the window elapsed; dates outside the window give values below 0 or
			// above 1 and land outside the rectangle.
			float x = (float)((date - FirstDate.UtcDate).TotalMilliseconds / (LastDate.UtcDate - FirstDate.UtcDate).TotalMilliseconds);
			return ClientRectangle.Left + x * ClientRectangle.Width;
		}

		public float ToScreenX(SuperDate date)
		{
			float x = (float)((date.UtcDate - FirstDate.UtcDate).TotalMilliseconds / (LastDate.UtcDate - FirstDate.UtcDate).TotalMilliseconds);
			return ClientRectangle.Left + x * ClientRectangle.Width;
		}

		public TimeSpan PixelSpan
		{
			get
			{
				return TimeSpan.FromSeconds((LastDate.UtcDate - FirstDate.UtcDate).TotalSeconds / (float)ClientRectangle.Width);
			}
		}

		public TimeSpan GetSpan(float pixelWidth)
		{
			return TimeSpan.FromSeconds((LastDate.UtcDate - FirstDate.UtcDate).TotalSeconds / (float)ClientRectangle.Width * pixelWidth);
		}

		public float GetWidthInPixels(TimeSpan duration)
		{
			double ts = (LastDate.UtcDate - FirstDate.UtcDate).TotalSeconds / (float)ClientRectangle.Width;
			return (float)(duration.TotalSeconds / ts);
		}

		public float ToScreenY(float swellHeight)
		{
			// On regarde de/à combien de bases, haut et bas, on se situe
			int iHigh = heightScaleBreakpoints.Count - 1;
			for (; iHigh >= 0; iHigh--)
			{
				if (swellHeight >= heightScaleBreakpoints[iHigh].H)
					break;
			}

			// Step up to the upper bound of the segment; above 12 m the last segment is
			// extrapolated, and heights below 0 give iHigh −1 then 0, making
			// heightScaleBreakpoints[iHigh - 1] out of range.
			if (iHigh < heightScaleBreakpoints.Count - 1)
				iHigh++;

			// Ensuite, on fait une interpolation linéaire dans le cadre de ces deux bases
			float coef = heightScaleBreakpoints[iHigh].H - heightScaleBreakpoints[iHigh - 1].H > 0 ? (swellHeight - heightScaleBreakpoints[iHigh - 1].H) / (heightScaleBreakpoints[iHigh].H - heightScaleBreakpoints[iHigh - 1].H) : 0;

			float yPix = heightScaleBreakpoints[iHigh - 1].YPix + coef * (heightScaleBreakpoints[iHigh].YPix - heightScaleBreakpoints[iHigh - 1].YPix);

			// Y grows downward, so the height is subtracted from the bottom after removing the
			// footer; 100 % reaches the bottom of the header.
			return (-FooterHeight + ClientRectangle.Bottom) - (yPix / 100.0f * (ClientRectangle.Height - (HeaderHeight + FooterHeight)));
		}

		public Point2DF[] ToScreen(List<DatedPoint> points)
		{
			var allPoints = new Point2DF[points.Count];

			int i = 0;
			foreach (DatedPoint point in points)
				allPoints[i++] = ToScreen(point.Date, point.Y);

			return allPoints;
		}

		public List<SuperDate> DayList
		{
			get
			{
				List<SuperDate> days = new List<SuperDate>();
				{
					// At most 9 days; it stops at the first day whose midnight is at or after
					// LastDate.
					for (int i = 0; i < 9; i++)
					{
						SuperDate day = FirstDate.AddDays(i);
						if (day.LocalMidnight >= LastDate)
							break;

						days.Add(day);
					}
				}
				return days;
			}
		}
		#endregion

		public int HeaderHeight { get; set; }

		public int FooterHeight { get; set; }
	}
}
