/*
 * Draws a bathymetry layer from a local GEBCO file. The constructor resolves the matrix creator
 * from the container. Each GetShapes call asks that creator for a matrix matching the canvas box
 * and pixel size, and colors it with a fixed -50 to 0 depth gradient. When no matrix comes back,
 * the layer logs a debug line and returns null rather than an empty list.
 */
using Ninject;
using System.Collections.Generic;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.CoreGeo;
using Obviria.CoreGeo.Shapes;
using Obviria.CoreUnits;
using Obviria.GenDrawing;

namespace Obviria.Charting
{
    class GebcoLayer : GeoLayer
    {
        IGebcoDataMatrixCreator GebcoDataMatrixCreator { get; set; }

        public GebcoLayer()
        {
            GebcoDataMatrixCreator = MelnerioNinject.Get<IGebcoDataMatrixCreator>();
            Group = "Gebco";
        }

        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            var gebcoFile = LocalFilesAndFolders.GebcoFile;
            var matrix = this.GebcoDataMatrixCreator.GetMatrix(gebcoFile, canvas.BoundingBox, canvas.CanvasSize);

            if (matrix != null)
            {
                var gradient = LinearColorGradient.CreateForDepth(new MinMax(-50, 0), PaletteKind.Solar);
                IShape shape = new DataMatrixGradientShape(matrix, gradient);
                return new List<IShape>() { shape };
            }
            else Logger.Debug("GEBCO : matrix is null");

            return null;
        }

    }
}
