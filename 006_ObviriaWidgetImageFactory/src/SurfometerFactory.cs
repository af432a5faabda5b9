/*
 * Produces surfometer images, either drawn straight onto a caller's graphics or returned as new
 * bitmaps, including a strip of several days with an optional legend on the left. DrawSurfometer
 * fits a SurfImageMaker into the 300-unit-high reference space by computing a zoom from the bitmap
 * height and pushing it as a transform. The strip path instead builds each day and the legend as
 * separate bitmaps whose makers scale themselves. Hours default to 7–22 when the options give
 * none, and the legend always covers the one-hour window from 12 to 13.
 * DrawDummySurfometerToPrealodEverything runs the whole drawing path once on generated data and
 * records how long it took.
 */
using System;
using System.Collections.Generic;
using Obviria.BusinessInterfaces;
using GenDrawing;
using Obviria.Core;
using Obviria.BusinessObjects;
using ReefExplorer;
using System.Diagnostics;
using Obviria.CoreGeo;

namespace Obviria.WidgetImageFactory
{
	public class SurfometerFactory : ISurfometerFactory
	{
        /// <summary>
        /// Reference size of one day panel; its height of 300 matches the unit height that
        /// SurfImageMaker scales to.
        /// </summary>
        public static readonly Size2D SurfDayPixelSize = new Size2D(113, 300);
        public static readonly int SurfDayLegendPixelWidth = 50;
        /// <summary>
        /// Set before the warm-up draw starts, so it stays true even if that draw fails.
        /// </summary>
        public static bool SurfometerPreloadingLaunched = false;
        public static TimeSpan SurfoPreloadingDuration;

        /// <summary>
        /// Returns the elapsed milliseconds even on failure, but SurfoPreloadingDuration is updated
        /// only when the drawing and the optional save both succeed.
        /// </summary>
        public static long DrawDummySurfometerToPrealodEverything(string pathToSaveBitmap = null)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                SurfometerPreloadingLaunched = true;
                Size2D bitmapSize = new Size2D(200, 600);
                using (GenBitmap bitmap = GenBitmap.FromSize(bitmapSize, false))
                {
                    using (GenGraphics gr = new GenGraphics(bitmap, true))
                    {
                        SuperDate day = SuperDate.FromUtcDate(SuperTimeZone.Paris, DateTime.UtcNow.Date);
                        SurfSpotData dummyData = SurfSpotData.Create7DummyDays(day.LocalDate);
                        SurfometerFactory factory = new SurfometerFactory();
                        factory.DrawSurfometer(gr, bitmapSize, dummyData, day, false);
                    }

                    if (pathToSaveBitmap != null)
                        bitmap.Save(pathToSaveBitmap, GenImageFormat.Png);
                }
                SurfoPreloadingDuration = stopwatch.Elapsed;
            }
            catch
            {
                Console.WriteLine("DrawDummySurfometerToPrealodEverything failed");
            }

            return stopwatch.ElapsedMilliseconds;
        }

		public void DrawSurfometer(GenGraphics gr, Size2D bitmapSize, SurfSpotData allData, SuperDate day , bool isLegend, Point2D? destinationPoint = null, SurfometerOptions options = null)
		{
			Stopwatch stopwatch = Stopwatch.StartNew();
			if (options == null)
				options = SurfometerOptions.Default();

			Size2D surfMeterSize;

			if (isLegend)
				surfMeterSize = new Size2D(SurfDayLegendPixelWidth, SurfDayPixelSize.Height);
			else
				surfMeterSize = SurfDayPixelSize;

			// Example: a 226x600 bitmap gives a zoom of 2 and an invSize of 113x300. Because the
			// rectangle passed on is 300 high, the maker's own ratio is 1 and this transform alone
			// does the scaling.
			float zoom = (float)bitmapSize.Height / surfMeterSize.Height;

			Size2D invSize;
			invSize = new Size2D(
				(int)((float)bitmapSize.Width / zoom),
				surfMeterSize.Height
				);


			float scale;
			SurfImageMaker surfMeter;
			if (isLegend)
			{
				scale = zoom;
				// The legend covers one hour of the given day, from 12 to 13.
				surfMeter = new SurfImageMaker(allData, new Rectangle2D(0, 0, invSize.Width, invSize.Height),
					day, new HourMinMax(12, 13), options, 1, 0);
			}
			else
			{
				scale = zoom;
                HourMinMax hourMinMax = options.MinMaxHours;
                if (hourMinMax.IsEmpty)
                    hourMinMax = new HourMinMax(7, 22);
                    
                    surfMeter = new SurfImageMaker(allData, new Rectangle2D(0, 0, invSize.Width, invSize.Height),
					day,hourMinMax , options, 1, 0);
			}

			Point2DF p = (Point2DF)Point2D.Empty;
			if (destinationPoint != null)
				p = (Point2DF)destinationPoint.Value;

            // Translates to destinationPoint (the origin by default) and then scales. The empty
            // catch below lets PopTransform run even when a layer throws, which restores the
            // graphics state but discards the error.
            gr.PushTransformTranslateScale(p, scale);

			try
			{
				if (isLegend)
					surfMeter.DrawLegend(gr);
				else
					surfMeter.Draw(gr);
			}
			catch
			{
			}

			gr.PopTransform();

			long t0 = stopwatch.ElapsedMilliseconds;
		}

		/// <summary>
		/// Returns null instead of throwing when allData is null, when width or height is left at
		/// -1, or when anything else in the block throws. In that case the half-built bitmap is
		/// disposed first.
		/// </summary>
		public GenBitmap CreateSurfometer(SurfSpotData allData, SuperDate day, bool isLegend, SurfometerOptions options, int width = -1, int height = -1)
		{
			GenBitmap tempBitmap = null;
			try
			{
				if(allData==null)
					throw new Exception();

				if(width == -1 || height == -1)
					throw new Exception("Plus le droit depuis le 24/03/2020");

				var bitmapSize = new Size2D(width , height); 
            
				tempBitmap = GenBitmap.FromSize(bitmapSize, true);

				using (GenGraphics gr = GenGraphics.FromImage(tempBitmap)) {
                    DrawSurfometer(gr, bitmapSize, allData, day, isLegend, options: options);
				}
			}
			catch
			{
				tempBitmap?.Dispose();
				tempBitmap = null;
			}

			return tempBitmap;
		}


		/// <summary>
		/// AllData must contain weathers, etc. for the whole period !
		/// </summary>
		/// <param name="allData"></param>
		/// <param name="nbDays">Nb of days to draw</param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public GenBitmap CreateSuperImage(SurfSpotData allData, int nbDays, Size2D bitmapSize, SurfometerLegendType legendType, bool displayDayNames, SurfometerOptions options)
		{
			int legendWidth;

			// Legend width follows the bitmap height: for 600 pixels, Large gives 99 and Thin (or
			// any other value) gives 51.
			switch (legendType)
			{
				case SurfometerLegendType.NoLegend:
					legendWidth = 0;
					break;
				case SurfometerLegendType.Large:
					legendWidth = (int)(bitmapSize.Height * 0.1666);// The ratio is 866/5196 , the legend is written height horizontal so its width is the height of the globe
					break;
				case SurfometerLegendType.Thin:
				default:
					legendWidth = (int)(bitmapSize.Height * 0.085);
					break;
			}

			List<int> separatorsX = new List<int>();

			/////////////////////////////////
			///Computing the size of each day
			int calendarPixelWidth = bitmapSize.Width - legendWidth;
			// Uses integer division. Example: with width 800, height 600, a Thin legend of 51 and
			// nbDays 5, each day gets 149 pixels, and the last day is widened below to 800 − 647 =
			// 153 so the strip reaches the right edge. An nbDays of 0 throws
			// DivideByZeroException.
			Size2D thisSurfometerSize = new Size2D(calendarPixelWidth / nbDays, bitmapSize.Height);


            GenBitmap superBitmap = GenBitmap.FromSize(bitmapSize, GenPixelFormat.RGB24);
            GenGraphics gr = GenGraphics.FromImage(superBitmap);

            int currentX = 0;

			// Writes into the caller's options object, which stays changed after the call returns.
			options.DisplayDateAndStarsInBitmap = displayDayNames;

			//////////////////////////////////
			///Painting the legend on the left
			if (legendWidth > 0)
			{
				GenBitmap legend = InnerCreateSuperImage_Legend(allData, new Size2D(legendWidth, bitmapSize.Height+2), options);
                gr.DrawImage(legend, new Point2DF(currentX, 0));
                legend.Dispose();
                currentX += legendWidth;
			}

			/////////////////////////////////////////////////////
			///Painting each day surfometer one after the other
			for (int dayIndex = 0; dayIndex < nbDays; dayIndex++)
			{
				// Records each day's left edge so the separator lines can be drawn after all days
				// are painted.
				separatorsX.Add(currentX);

				options.DisplayDateAndStarsInBitmap = displayDayNames;

				// Day i is today plus i in the spot's own time zone, regardless of which dates
				// allData covers.
				SuperDate day = SuperDate.FromNow(allData.SurfSpot.TimeZoneInfo).AddDays(dayIndex);
                
				if (dayIndex == nbDays - 1)
					thisSurfometerSize.Width = bitmapSize.Width - currentX;

                GenBitmap bitmap = InnerCreateSuperImage(allData, thisSurfometerSize, day, options);

                gr.DrawImage(bitmap, new Point2DF(currentX, 0));
                bitmap.Dispose();
                currentX += thisSurfometerSize.Width;
			}

			///////////////////////////////////////////////
			///Right border
            Rectangle2DF rightBorder = new Rectangle2DF(
				0,
				0,
				currentX - 1,
                bitmapSize.Height - 1
				);

			///////////////////////////////////////////////
			///Separators
			foreach (int x in separatorsX)
				gr.DrawLine(new Point2DF(x, 0), new Point2DF(x, bitmapSize.Height), GenColor.FromArgb(100, GenColor.Black), 1,false , false);

			gr.Dispose();
			return superBitmap;
        }

		/// <summary>
		/// Unlike DrawSurfometer, this passes the real bitmap rectangle, so SurfImageMaker scales
		/// itself by height/300 with no outer transform.
		/// </summary>
		private static GenBitmap InnerCreateSuperImage(SurfSpotData allData, Size2D bitmapSize, SuperDate day, SurfometerOptions options)
		{
			HourMinMax hourMinmax = options.MinMaxHours;
			if (hourMinmax.IsEmpty)
				hourMinmax = new HourMinMax(7, 22);

			SurfImageMaker surfMeter = new SurfImageMaker(allData, new Rectangle2D(0, 0, bitmapSize.Width, bitmapSize.Height),
				day, hourMinmax, options, 1, 0);

            GenBitmap bmp = GenBitmap.FromSize(bitmapSize,GenPixelFormat.Format24bppRgb);
            GenGraphics gr = GenGraphics.FromImage(bmp);

			surfMeter.Draw(gr);

            gr.Dispose();
            return bmp;
		}

		private static GenBitmap InnerCreateSuperImage_Legend(SurfSpotData allData, Size2D bitmapSize, SurfometerOptions options)
		{
			UnfinishedCode.DatesUtcLocal("Prendre now?");
			// The legend day comes from the current time in the Paris zone rather than from the
			// spot's time zone.
			SuperDate day = SuperDate.FromNow(SuperTimeZone.Paris);

			SurfImageMaker surfMeter = new SurfImageMaker(allData, new Rectangle2D(0, 0, bitmapSize.Width, bitmapSize.Height),
				day, new HourMinMax(12, 13), options, 1, 0);

            GenBitmap bmp = GenBitmap.FromSize(bitmapSize, GenPixelFormat.Format24bppRgb);
            GenGraphics gr = GenGraphics.FromImage(bmp);

			surfMeter.DrawLegend(gr);

            gr.Dispose();
            return bmp;
		}
	}
}
