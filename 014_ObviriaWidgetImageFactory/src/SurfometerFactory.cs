/*
 * Renders a surf chart, or its legend, for one day onto a graphics surface or a new bitmap. The
 * drawing is laid out in logical pixels 300 high (113 wide, or 50 for the legend). A
 * translate-and-scale transform then stretches it to the target height. CreateSurfometer allocates
 * the bitmap, delegates to DrawSurfometer and returns null instead of throwing.
 */
using System;
using System.Diagnostics;

using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.GenDrawing;

namespace Obviria.WidgetImageFactory
{
    public class SurfometerFactory
    {
        public static readonly Size2D SurfDayPixelSize = new Size2D(113, 300);
        public static readonly int SurfDayLegendPixelWidth = 50;


        public void DrawSurfometer(GenGraphics gr,             Size2D bitmapSize, SurfSpotData allData, SuperDate day, bool isLegend, Point2D? destinationPoint = null, SurfometerOptions options = null)
        {
            var timer = Stopwatch.StartNew();

            if (options == null) options = SurfometerOptions.Default();

            Size2D mySize;
            if (isLegend) mySize = new Size2D(SurfDayLegendPixelWidth, SurfDayPixelSize.Height);
            else mySize = SurfDayPixelSize;

            Size2D newSize;
            float scale;
            {
                // Scale follows height only, and the logical width keeps the bitmap's aspect
                // ratio: a 300×600 bitmap gives scale 2 and a 150×300 layout rectangle, so
                // mySize's width does not reach the layout.
                var scaleY = (float)bitmapSize.Height / (float)mySize.Height;
                scale = scaleY;

                newSize = new Size2D((int)(bitmapSize.Width / scaleY), mySize.Height);
            };//besoin d'une nouvelle image avec le même ratio =: 

            SurfImageMaker maker;

            // The legend gets a fixed one-hour 12–13 window; the chart uses the options' hours, or
            // 7–22 when those are empty.
            if (isLegend) maker = new SurfImageMaker(allData, new Rectangle2D(0, 0, newSize.Width, newSize.Height), day, new HourMinMax(12, 13), options, 1f, 0f);
            else
            {
                var hminmax = options.MinMaxHours;
                if (hminmax.IsEmpty) hminmax = new HourMinMax(7, 22);

                maker = new SurfImageMaker(allData, new Rectangle2D(0, 0, newSize.Width, newSize.Height), day, hminmax, options, 1f, 0f);
            };

            var pp = (Point2DF)Point2D.Empty;
            if (destinationPoint.HasValue)
                pp = (Point2DF)destinationPoint.Value;

            // Origin unless a destination is given. Drawing exceptions are caught here, so
            // PopTransform always runs and the push and pop stay balanced.
            gr.PushTransformTranslateScale(pp, scale);
                try
                {
                    if (isLegend)
                        maker.DrawLegend(gr);
                    else
                        maker.Draw(gr);
                }
                catch
                {
    
                };
            gr.PopTransform();

            long delta = timer.ElapsedMilliseconds;
        }


        public GenBitmap CreateSurfometer(SurfSpotData allData, SuperDate day, bool isLegend, SurfometerOptions options, int width = -1, int height = -1)
        {
            GenBitmap bitmap = null;

            try
            {
                
                    // Null data, or a width or height left at -1, throws inside the try, so the
                    // caller gets null; any failure disposes the partly built bitmap.
                    if (allData == null) throw new Exception();

                    if (width == -1 || height == -1) throw new Exception("Plus le droit depuis le 24/03/2020");

                    var bitmapSize = new Size2D(width, height);

                    bitmap = GenBitmap.FromSize(bitmapSize,true);
                    using (var gr = GenGraphics.FromImage(bitmap))
                        DrawSurfometer(gr, bitmapSize, allData, day, isLegend, null, options);
                
            }
            catch
            {
                bitmap?.Dispose();
                bitmap = null;
            };

            return bitmap;
        }

    }
}
