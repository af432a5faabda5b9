/*
 * Draws a swell polar into an opaque bitmap of the requested size. Each period of the polar
 * becomes one coloured line of direction in degrees against height percentage. The lines sit over
 * a translucent black background, with a white baseline and a period legend in the top-left
 * corner.
 */
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Grapher2D;
using System.Collections.Generic;
using GenDrawing;
using Obviria.BusinessInterfaces;
using ReefExplorer;

namespace Obviria.Charting
{
    class SuperBitmapFactory : ISuperBitmapFactory
    {
        public GenBitmap CreatePolarBitmap(SwellPolar swellPolar, Size2D bitmapSize)
        {
            GenBitmap bitmap = null;
            using (GenGraphics graphic = new GenGraphics(bitmapSize, isOpaque: true, highQuality: true))
            {
                Rectangle2D r = new Rectangle2D(0, 0, bitmapSize.Width, bitmapSize.Height);
                ProjectionAdaptative projection = new ProjectionAdaptative(r);
                projection.OrthoNormed = false;
                // The x values plotted below are directions from 0 to 360 degrees, so these data
                // bounds span that range horizontally and up to 1.3 for the height percentage.
                BoundingRectangle bound = new BoundingRectangle(0, 1.3f, 360, 0);
                projection.DataBounds = bound;
                Rectangle2DF sourceRectF = new Rectangle2DF((float)r.X, (float)r.Y, (float)r.Width, (float)r.Height);

                graphic.FillRectangle(sourceRectF, GenColor.FromArgb(100, GenColor.Black));
                Grapher grapher = new Grapher(graphic, projection);
                GenColor[] periodColors = new GenColor[] { GenColor.Red, GenColor.Green, GenColor.Blue, GenColor.Orange, GenColor.DarkCyan,
                        GenColor.Gold, GenColor.Lavender, GenColor.Gray, GenColor.Violet};

                List<string> listPeriodText = new List<string>();
                int colorIndex = 0;
                foreach (float sp in swellPolar.Periods)
                {
                    List<BasicGraphPoint> lbgp = new List<BasicGraphPoint>();
                    foreach (SwellPolarItem swellPolarItem in swellPolar.GetPointsForPeriod(sp))
                    {
                        Angle c = swellPolarItem.OutsideSwellDirection;
                        float value = swellPolarItem.SwellHeightPercentage;
                        BasicGraphPoint bgp = new BasicGraphPoint((float)c.Degree360, value);
                        lbgp.Add(bgp);
                    }
                    // There are nine colours, and they cycle by period order. The tenth period
                    // reuses red.
                    GenColor lineColor = periodColors[colorIndex % periodColors.Length];
                    colorIndex++;
                    grapher.DrawLines(lbgp, 2, lineColor);
                    // The legend text is collected in the same order as the lines, so index i
                    // below gets the same colour as the i-th line.
                    listPeriodText.Add(sp.ToString() + "s");
                }

                BaseLineOptions baseLineOptions = new BaseLineOptions()
                {
                    LinesColor = GenColor.FromArgb(100, GenColor.White),
                    RepereColor = GenColor.White,
                    XValuesColor = GenColor.White,
                    YValuesColor = GenColor.White,
                };
                grapher.DrawBaseline(baseLineOptions);

                for (int i = 0; i < listPeriodText.Count; i++)
                {
                    // Legend entries are stacked 10 pixels apart from (10, 10), so the third entry
                    // sits at y = 30.
                    graphic.DrawText(listPeriodText[i], "Arial", 8, periodColors[i % periodColors.Length], new Point2DF(10, 10 + i * 10), false);
                }

                // The bitmap is taken out before the using block disposes the graphics object.
                bitmap = graphic.ExtractBitmap();
            }
            return bitmap;
        }
    }
}
