/*
 * Draws a white crosshair through the last reported mouse position, running across the whole
 * canvas, plus a small fixed cross at the canvas centre. OnMousePosition stores the pixel position
 * and ObsoletDraw reads it. The lines therefore follow whichever mouse event arrived last, and
 * they start at Point2DF.Empty until the first event.
 */
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.DNS;
using Obviria.DAL;
using Obviria.GenDrawing;
using GenDrawing;
using Obviria.CoreGeo.Shapes;
using ReefExplorer;
using Newtonsoft.Json;

namespace Obviria.Charting.Layers
{
    internal class CursorLayer : GeoLayer, IGeoLayerObsoletDrawing
    {
        /// <summary>
        /// Last mouse position in canvas pixels, written by OnMousePosition and read on each
        /// ObsoletDraw.
        /// </summary>
        Point2DF _MousePosition = Point2DF.Empty;

        public CursorLayer()
        {
            this.Group = "Cursor";
            this.Threaded = false;
        }

        public void ObsoletDraw(IGeoCanvas canvas, GenGraphics graphics)
        {
            graphics.DrawLine(new Point2DF(_MousePosition.X, 0), new Point2DF(_MousePosition.X, canvas.CanvasSize.Height), GenColor.White, 1.0f, false, false);
            graphics.DrawLine(new Point2DF(0, _MousePosition.Y), new Point2DF(canvas.CanvasSize.Width, _MousePosition.Y), GenColor.White, 1.0f, false, false);
            // The centre cross has arms 5 pixels long on each side. On an 800x600 canvas it spans
            // (395,300)-(405,300) and (400,295)-(400,305).
            Point2DF mid = new Point2DF(canvas.CanvasSize.Width / 2, canvas.CanvasSize.Height / 2);
            graphics.DrawLine(new Point2DF(mid.X, mid.Y - 5), new Point2DF(mid.X, mid.Y + 5), GenColor.White, 1.0f, false, false);
            graphics.DrawLine(new Point2DF(mid.X - 5, mid.Y), new Point2DF(mid.X + 5, mid.Y), GenColor.White, 1.0f, false, false);
        }

        public override void OnMousePosition(Point2D mousePos, IGeoCanvas canvas, bool leftButton)
        {
            // The base handler runs first so GeoLayer's own mouse handling is kept; the integer
            // pixel coordinates are then stored as floats.
            base.OnMousePosition(mousePos, canvas, leftButton);
            _MousePosition = new Point2DF((float)mousePos.X, (float)mousePos.Y);
        }

        public override ChartLayerPriority Priority
        {
            get
            {
                return ChartLayerPriority.MIDLEARTH;
            }
        }
    }
}
