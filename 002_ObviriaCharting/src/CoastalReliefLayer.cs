/*
 * Renders coastal relief as one depth-colored raster per canvas request. GetShapes builds a matrix
 * with one float per canvas pixel and a projection from the canvas box, asks the injected catalog
 * to fill it for that box, and wraps it in a depth gradient shape. The catalog must be injected
 * before GetShapes runs.
 */
using Obviria.CoreGeo;
using Ninject;
using System;
using System.Collections.Generic;
using Obviria.Core;
using Obviria.BusinessInterfaces;
using Obviria.CoreGeo.Shapes;

namespace Obviria.Charting
{
    class CoastalReliefLayer : GeoLayer
    {
        [Inject]
        public ICoastalReliefCatalog CoastalReliefCalalog { private get; set; }

        public CoastalReliefLayer()
        {
            Group = "CoastalRelief";
        }



        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {

            var canvasSize = canvas.CanvasSize;
            var bbox = canvas.BoundingBox;

            var proj = AffineProjection.FromBoundingBox(bbox, canvasSize);
            // An 800 by 600 canvas gives 480000 cells.
            var count = canvasSize.Width * canvasSize.Height;
            var dataMatrix = new DataMatrix(proj, new float[count], canvasSize, DateTime.UtcNow, DataTypeAlternatives.BottomAltitude);
            this.CoastalReliefCalalog.FillDataMatrixWithCoastalRelief(dataMatrix, canvas.BoundingBox);

            var gradient = LinearColorGradient.CreateForDepth();
            IShape shape = new DataMatrixGradientShape(dataMatrix, gradient);

            var shapes = new List<IShape>() { shape };

            return shapes;

        }

    }
}
