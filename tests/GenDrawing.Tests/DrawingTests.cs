/*
 * Exercises the GenGraphics drawing primitives and the GenBitmap encode and decode round trips.
 * Each test draws on a fresh surface, takes a SnapShot and checks chosen pixels, either exactly or
 * by counting matches in a rectangle. The Count and Near helpers are shared with the other drawing
 * test classes through using static.
 */
using System;
using System.IO;
using GenDrawing;
using Obviria.Core;
using Xunit;

namespace GenDrawing.Tests
{
    // D1: shapes and text on a GenGraphics, bitmap encoding and pixel access.
    public class DrawingTests
    {
        /// <summary>
        /// Counts the pixels in r that match the predicate, scanning rows Top to Bottom − 1 and
        /// columns Left to Right − 1. The right and bottom edges are therefore excluded, and an
        /// empty rectangle gives 0.
        /// </summary>
        internal static int Count(GenBitmap bmp, Rectangle2D r, Func<GenColor, bool> match)
        {
            int n = 0;
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                    if (match(bmp.GetPixel(x, y))) n++;
            return n;
        }

        /// <summary>
        /// True when each of R, G and B lies within the tolerance of the expected colour. Alpha is
        /// not compared.
        /// </summary>
        internal static bool Near(GenColor c, GenColor expected, int tolerance = 3)
        {
            return Math.Abs(c.R - expected.R) <= tolerance && Math.Abs(c.G - expected.G) <= tolerance
                && Math.Abs(c.B - expected.B) <= tolerance;
        }

        [Fact]
        public void ShapesAndTextAreDrawnAndSurviveEncoding()
        {
            using var g = new GenGraphics(new Size2D(120, 60), true);
            g.Clear(GenColor.White);
            g.FillRectangle(new Rectangle2D(5, 5, 20, 20), GenColor.Red);
            g.DrawLine(new Point2DF(0, 40), new Point2DF(60, 40), GenColor.Blue, 3);
            g.FillCircle(new Point2DF(45, 15), 8, GenColor.DarkGreen);
            g.DrawText("Wave", "Arial", 14, GenColor.Black, new Point2DF(70, 5));

            using GenBitmap bmp = g.SnapShot();
            Assert.Equal(GenColor.Red, bmp.GetPixel(15, 15));
            Assert.Equal(GenColor.Blue, bmp.GetPixel(30, 40));
            Assert.Equal(GenColor.DarkGreen, bmp.GetPixel(45, 15));
            // Text is checked only by counts: more than 20 dark pixels around the word and none in
            // the band below it. Glyph shapes depend on the font.
            Assert.True(Count(bmp, new Rectangle2D(68, 0, 52, 40), c => c.R < 100) > 20);
            Assert.Equal(0, Count(bmp, new Rectangle2D(68, 45, 52, 15), c => c.R < 250));

            // A single gold pixel set after the snapshot shows that SetPixel writes into the
            // bitmap and that PNG keeps exact values.
            bmp.SetPixel(100, 50, GenColor.Gold);
            using (var png = bmp.Save(GenImageFormat.Png))
            using (var back = GenBitmap.FromStream(png))
            {
                Assert.Equal(new Size2D(120, 60), back.Size);
                Assert.Equal(GenColor.Gold, back.GetPixel(100, 50));
                Assert.Equal(GenColor.Red, back.GetPixel(15, 15));
            }
            // JPEG is lossy, so only a pixel well inside the red square is compared, with up to 12
            // of difference per channel.
            using (var jpeg = new MemoryStream(bmp.ToJpegByteArray(90)))
            using (var back = GenBitmap.FromStream(jpeg))
                Assert.True(Near(back.GetPixel(12, 12), GenColor.Red, 12));
        }

        [Fact]
        public void FillTypeDecidesWhetherAnOverlapIsFilled()
        {
            // A pentagram: its centre is covered twice, so even-odd leaves it empty.
            var star = new Point2DF[5];
            for (int i = 0; i < 5; i++)
            {
                // The angle starts at −90° and advances by 0.8π (144°) each step. Consecutive
                // points therefore skip a vertex of the regular pentagon, and the outline crosses
                // itself.
                double a = Math.PI * (-0.5 + i * 0.8);
                star[i] = new Point2DF(50 + 40 * (float)Math.Cos(a), 50 + 40 * (float)Math.Sin(a));
            }
            using var g = new GenGraphics(new Size2D(100, 100), true);
            g.Clear(GenColor.White);
            g.FillPolygon(star, GenColor.Black, GenGraphics.FillType.Alternate);
            using (var bmp = g.SnapShot())
                Assert.Equal(GenColor.White, bmp.GetPixel(50, 52));
            // This fill goes over the same surface, so the centre turns black only if the winding
            // rule fills it.
            g.FillPolygon(star, GenColor.Black, GenGraphics.FillType.Windings);
            using (var bmp = g.SnapShot())
                Assert.Equal(GenColor.Black, bmp.GetPixel(50, 52));
        }

        [Fact]
        public void TextAlignmentPlacesTheTextAroundThePoint()
        {
            using var g = new GenGraphics(new Size2D(200, 60), true);
            g.Clear(GenColor.White);
            // Going by the checks below, the first alignment is horizontal and the second
            // vertical.
            g.DrawText("MMMM", "Arial", 12, GenColor.Black, new Point2DF(100, 5), false, GenStringAlignment.Far);
            g.DrawText("MMMM", "Arial", 12, GenColor.Black, new Point2DF(100, 55), false, GenStringAlignment.Center, GenStringAlignment.Far);
            using var bmp = g.SnapShot();
            bool Dark(GenColor c) => c.R < 128;
            // Far: ends at x = 100, from y = 5 down. Center and Far: across x = 100, above y = 55.
            Assert.True(Count(bmp, new Rectangle2D(50, 5, 50, 25), Dark) > 20);
            Assert.Equal(0, Count(bmp, new Rectangle2D(101, 0, 99, 30), Dark));
            Assert.Equal(0, Count(bmp, new Rectangle2D(0, 0, 200, 5), Dark));
            Assert.True(Count(bmp, new Rectangle2D(75, 35, 25, 20), Dark) > 10);
            Assert.True(Count(bmp, new Rectangle2D(100, 35, 25, 20), Dark) > 10);
        }
    }
}
