/*
 * Renders a fixed 1000 by 1000 white test sheet through GenGraphics and returns it as an SKBitmap.
 * In turn it draws lines of different widths and flags, text in several fonts and sizes, printed
 * measurements of strings and glyphs, outlined and filled polygons, text aligned to a point and
 * inside rectangles, ellipses, linear gradients and an image loaded from disk. Two vertical
 * cursors advance independently: y for the left column and y2 for the column at x 500. The bitmap
 * is extracted inside the using block, before the graphics object is disposed.
 */
using SkiaSharp;
using Obviria.Core;

namespace GenDrawing
{
    public static class SampleDrawingGenGraphics
    {
        public static SKBitmap Generate()
        {
            SKBitmap thumb = null;

            using (GenGraphics graphics = new GenGraphics(new Size2D(1000, 1000), false, true))
            {
                graphics.Clear(GenColor.White);

                // y steps down the left column and y2 down the right one at x 500; each block adds
                // its own height before the next block is drawn.
                float y = 10f;
                float y2 = 10f;

                // The three lines share x 10 to 400 and differ in width, 5 or 1, and in the final
                // flag; the third slopes from y 50 up to 40.
                graphics.DrawLine(new Point2DF(10f, y), new Point2DF(400f, 10f), GenColor.Red, 5f, false);
                graphics.DrawLine(new Point2DF(10f, y + 20f), new Point2DF(400f, 30f), GenColor.Red, 1f, false);
                graphics.DrawLine(new Point2DF(10f, y + 40f), new Point2DF(400f, 40f), GenColor.Red, 1f, true);

                y += 50f;

                // The dot marks the anchor of the first text, showing where Near, Near alignment
                // places it.
                graphics.DrawDot(new Point2DF(500f, y2), GenColor.Black, 4);

                graphics.DrawText("Text Arial 16", "Arial", 16f, GenColor.Black, new Point2DF(500f, y2), false, GenStringAlignment.Near, GenStringAlignment.Near);
                graphics.DrawText("Text Tahoma 16", "Tahoma", 16f, GenColor.Black, new Point2DF(500f, y2 + 20f), false, GenStringAlignment.Near, GenStringAlignment.Near);
                graphics.DrawText("Text Tahoma 16 Bold", "Tahoma", 16f, GenColor.Black, new Point2DF(500f, y2 + 40f), true, GenStringAlignment.Near, GenStringAlignment.Near);

                y2 += 60f;

                // Sizes 6 to 19: each label sits on a light blue strip k pixels high and the
                // cursor moves k + 2, so size 6 advances 8 pixels and the whole ladder 203.
                for (int k = 6; k < 20; k++)
                {
                    graphics.FillRectangle(new Rectangle2DF(500f, y2, 200f, k), GenColor.LightBlue);

                    graphics.DrawText("Font " + k.ToString(), "Arial", k, GenColor.Black, new Point2DF(500f, y2), false, GenStringAlignment.Near, GenStringAlignment.Near);

                    y2 += k + 2;
                }

                // MeasureString2 gives a rectangle whose Top and Height are printed for a, b and
                // p, letters without and with an ascender or a descender.
                Rectangle2DF mesure = graphics.MeasureString2("a", "Arial", 20f, false);
                graphics.MeasureString("a", "Arial", 20f, false);
                
                graphics.DrawText(string.Format("a top={0:0.0} height={1:0.0}", mesure.Top, mesure.Height), "Arial", 20f, GenColor.Black, new Point2DF(500f, y2), false, GenStringAlignment.Near,GenStringAlignment.Near);

                y2 += 25f;

                mesure = graphics.MeasureString2("b", "Arial", 20f, false);
                graphics.DrawText(string.Format("b top={0:0.0} height={1:0.0}", mesure.Top, mesure.Height), "Arial", 20f, GenColor.Black, new Point2DF(500f, y2), false, GenStringAlignment.Near,GenStringAlignment.Near);

                y2 += 25f;

                mesure = graphics.MeasureString2("p", "Arial", 20f, false);
                graphics.DrawText(string.Format("p top={0:0.0} height={1:0.0}", mesure.Top, mesure.Height), "Arial", 20f, GenColor.Black, new Point2DF(500f, y2), false, GenStringAlignment.Near,GenStringAlignment.Near);

                y2 += 25f;

                // Drawn on the left column at y 60, with its measured width and height appended in
                // pixels.
                string s = "Paul est parti surfer";

                Size2DF metric = graphics.MeasureString(s, "Arial", 16f);
                graphics.DrawText(s + " / " + metric.Width + "px " + metric.Height + "px", "Arial", 16f, GenColor.Gray, new Point2DF(10f, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
                y += 30f;

                // The heights of A, p and Ä are printed for comparison, 20 pixels apart.
                metric = graphics.MeasureString("A", "Arial", 16f);
                graphics.DrawText("height for A : " + metric.Height, "Arial", 16f, GenColor.Black, new Point2DF(10f, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
                metric = graphics.MeasureString("p", "Arial", 16f);
                graphics.DrawText("height for p : " + metric.Height, "Arial", 16f, GenColor.Black, new Point2DF(10f, y + 20), false, GenStringAlignment.Near, GenStringAlignment.Near);
                metric = graphics.MeasureString("Ä", "Arial", 16f);
                graphics.DrawText("height for Ä : " + metric.Height, "Arial", 16f, GenColor.Black, new Point2DF(10f, y + 40), false, GenStringAlignment.Near, GenStringAlignment.Near);

                y += 60f;

                // Four points that end where they start draw a closed triangle outline; the next
                // three points are filled with the Windings fill type.
                Point2DF[] points = new Point2DF[] { new Point2DF(10f, y), new Point2DF(50f, y + 20f), new Point2DF(10f, y + 20f), new Point2DF(10f, y) };
                graphics.DrawLines(points, GenColor.Red, 1f, false);

                points = new Point2DF[] { new Point2DF(110f, y), new Point2DF(150f, y + 20f), new Point2DF(110f, y + 20f) };
                graphics.FillPolygon(points, GenColor.Red, GenGraphics.FillType.Windings);

                y += 30f;
                y += 20f;

                // Four labels share the anchor (100, y) with every Near and Far combination, in
                // half-transparent black so overlaps show; the red dot marks the anchor.
                GenColor color = GenColor.FromArgb(128, GenColor.Black);

                graphics.DrawText("HNear-VNear", "Arial", 16f, color, new Point2DF(100f, y), false, GenStringAlignment.Near, GenStringAlignment.Near);
                graphics.DrawText("HFar-VNear", "Arial", 16f, color, new Point2DF(100f, y), false, GenStringAlignment.Far, GenStringAlignment.Near);
                graphics.DrawText("HNear-VFar", "Arial", 16f, color, new Point2DF(100f, y), false, GenStringAlignment.Near, GenStringAlignment.Far);
                graphics.DrawText("HFar-VFar", "Arial", 16f, color, new Point2DF(100f, y), false, GenStringAlignment.Far, GenStringAlignment.Far);
                graphics.DrawDot(new Point2DF(100f, y), GenColor.Red, 4);

                y += 20f;

                // Text is centred inside a filled rectangle, then an empty outlined rectangle of
                // the same size is drawn to its right.
                Rectangle2DF rect = new Rectangle2DF(10f, y, 200f, 30f);
                graphics.FillRectangle(rect, GenColor.DarkRed);
                graphics.DrawText("HCenter-VCenter", "Arial", 16f, GenColor.White, rect, false, GenStringAlignment.Center, GenStringAlignment.Center, true);
                rect = new Rectangle2DF(210f, y, 200f, 30f);
                graphics.DrawRectangle(rect, GenColor.DarkRed, 1f);

                y += 40f;
                // This block and the next place text in the rectangle's top-left and then
                // bottom-right corner through Near and Far alignment.
                rect = new Rectangle2DF(10f, y, 200f, 30f);
                graphics.FillRectangle(rect, GenColor.DarkRed);
                graphics.DrawText("HNear-VNear", "Arial", 16f, GenColor.White, rect, false, GenStringAlignment.Near, GenStringAlignment.Near, true);

                y += 40f;
                rect = new Rectangle2DF(10f, y, 200f, 30f);
                graphics.FillRectangle(rect, GenColor.DarkRed);
                graphics.DrawText("HFar-VFar", "Arial", 16f, GenColor.White, rect, false, GenStringAlignment.Far, GenStringAlignment.Far, true);

                y += 40f;
                // Filled and outlined ellipses are inscribed in the same rectangle sizes used
                // above.
                Rectangle2DF ellipse = new Rectangle2DF(10f, y, 200f, 30f);
                graphics.FillEllipse(ellipse, GenColor.DarkRed);
                ellipse = new Rectangle2DF(210f, y, 200f, 30f);
                graphics.DrawEllipse(ellipse, GenColor.DarkRed, 1f);
                
                y += 40f;
                points = new Point2DF[] { new Point2DF(110f, y), new Point2DF(150f, y + 40f), new Point2DF(110f, y + 40f) };
                graphics.FillPolygonWithLinearGradient(points, new Point2DF(110f, 240f), GenColor.Red, new Point2DF(150f, 280f), GenColor.Blue);

                // The gradient runs from the square's top-left corner in red to its bottom-right
                // corner in blue.
                Rectangle2DF rect2 = new Rectangle2DF(200f, y, 40f, 40f);
                graphics.FillRectangleWithLinearGradient(rect2, rect2.Location, GenColor.Red, rect2.BottomRight, GenColor.Blue);

                y += 50f;

                // The image is drawn at 50 by 50 only when FromFile returned an object.
                GenBitmap gthumb = GenBitmap.FromFile(@"c:\removeme\thumb1.png");
                if (gthumb != null)
                {
                    graphics.DrawImage(gthumb, new Rectangle2DF(10, y, 50, 50));
                }

                y += 60f;

                // Extracted while graphics is still alive, since the using block disposes it right
                // after.
                thumb = graphics.ExtractBitmap().Image;
            }

            return thumb;
        }
    

    }
}
