/*
 * Renders bathymetry as a single gradient shape. Each GetShapes call builds a geographic grid at
 * half the canvas resolution and asks the injected generator for a depth matrix at zero altitude.
 * It colors that matrix with a depth palette scaled to the matrix's own range. The last matrix and
 * gradient are kept, so cursor queries and the small legend bitmap describe what was last drawn.
 */
using Obviria.BusinessInterfaces;
using Ninject;
using Obviria.Core;
using Obviria.CoreGeo;
using System.Collections.Generic;
using Obviria.GenDrawing;
using GenDrawing;
using Obviria.CoreGeo.Shapes;
using Obviria.CoreUnits;

namespace Obviria.Charting
{
    class BathyLayer : GeoLayer
    {
        DataMatrix _PreviousMatrix;
        LinearColorGradient _DrawnColorGradient;

        [Inject]
        public IBathyGenerator BathyGenerator { private get; set; }

        public BathyLayer()
        {
            Group = "Bathy";
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            DataMatrixGradientShape shape = null;

            DataMatrix dataMatrix;

            // Half size gives a coarser grid over the same bounding box: an 800x600 canvas yields
            // a 400x300 grid.
            var nativeSize = new Size2D(canvas.CanvasSize.Width / 2, canvas.CanvasSize.Height / 2);
            var grid = new GeoGrid(canvas.BoundingBox, nativeSize);

            dataMatrix = BathyGenerator.CreateBathyMatrix(grid, Altitude.Zero);

            if (dataMatrix != null)
            {
                var gradient = LinearColorGradient.CreateForDepth(dataMatrix.MinMax, PaletteKind.NOAADepth);
                shape = new DataMatrixGradientShape(dataMatrix, gradient);
                _DrawnColorGradient = gradient;
            }

            // Stored even when null, so GetDataMatrixForCursor reports no data after an empty
            // draw; the gradient field keeps its previous value in that case.
            _PreviousMatrix = dataMatrix;
            if (shape == null)
                return null;
            return new List<IShape>() { shape };
        }

        public override DataMatrix GetDataMatrixForCursor()
        {
            return _PreviousMatrix;
        }

        public override GenBitmap GetNavDataBitmap()
        {
            GenBitmap bitmap = GenBitmap.FromSize(200, 20);

            using (var bitmapGraphics = GenGraphics.FromImage(bitmap))
            {
                // Before the first successful draw the 200x20 bitmap comes back blank. Bounds
                // print with one decimal, for example [-4532.3,-0.5].
                if (_DrawnColorGradient != null)
                {
                    string txt = $"[{_DrawnColorGradient.MinMax.Min:0.0},{_DrawnColorGradient.MinMax.Max:0.0}]";
                    bitmapGraphics.DrawText(txt, "Arial", 16, GenColor.Black, new Rectangle2DF(0, 0, bitmap.Width, bitmap.Height));
                }
            }
            return bitmap;
        }
    }
}
