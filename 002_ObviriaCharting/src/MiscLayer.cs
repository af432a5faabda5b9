/*
 * Overlays a status strip of background tasks. ObsoletDraw draws the working tasks first and the
 * queued ones after them. Each task name becomes a boxed label, and the x position moves by the
 * label width, so the labels sit side by side. The constructor turns threading off, and the
 * priority places this layer after all others.
 */
using GenDrawing;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.Shapes;


namespace Obviria.Charting
{
    class MiscLayer : GeoLayer, IGeoLayerObsoletDrawing
    {
        public MiscLayer()
        {
            base.Threaded = false;
            Group = "MISC THREADED";
        }

        public override ChartLayerPriority Priority
        {
            get
            {
                return ChartLayerPriority.AfterAll;
            }
        }

        public void ObsoletDraw(IGeoCanvas canvas, GenGraphics graphics)
        {
            var current = new Point2DF(0, 0);

            var working = Obviria.Core.SuperTasker.WorkingTasks;
            foreach (var task in working)
            {
                var size = DrawTask(graphics, current, task, GenColor.White, GenColor.FromArgb(200, 150, 50, 50));
                // Only X advances, so every label stays on one row at y zero.
                current.X += size.Width;
            }

            var queued = Obviria.Core.SuperTasker.QueuedTasks;
            foreach (var task in queued)
            {
                var size = DrawTask(graphics, current, task, GenColor.White, GenColor.FromArgb(200, 50, 50, 50));
                current.X += size.Width;
            }

        }

        /// <summary>
        /// Measures the text once and uses that size for the fill, the text and the outline. It
        /// returns the size so the caller can advance past the label.
        /// </summary>
        private Size2DF DrawTask(GenGraphics genGraphics, Point2DF position, string text, GenColor backColor, GenColor textColor)
        {
            var textSize = genGraphics.MeasureString(text, "Arial", 12, true);
            genGraphics.FillRectangle(new Rectangle2DF(position, textSize), backColor);
            genGraphics.DrawText(text, "Arial", 12, textColor, position, true, GenStringAlignment.Near, GenStringAlignment.Near);
            genGraphics.DrawRectangle(new Rectangle2DF(position, textSize), GenColor.Black, 1);
            return textSize;
        }
    }
}
