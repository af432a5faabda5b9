/*
 * Marks the local extremums of a DataMatrix with white 5-pixel points. The constructor finds them
 * once, passing 10 to DataMatrixLocalExtremumFinder.Find. Draw maps each stored matrix point to a
 * position through the matrix projection and draws it with a new PointShape. The reported bounds
 * are the matrix's own.
 */
using System.Text.Json.Serialization;

using GenDrawing;

using Obviria.Core;
using Obviria.CoreGeo.DNS;

namespace Obviria.CoreGeo.Shapes
{
    [Obsolete("Refactor is needed Here. This shape is useless, it should be a factory")]
    class DataMatrixExtermumsShape : IShape
    {
        List<DataMatrixLocalExtremumFinder.ExtremumPoint> _Extremums;
        DataMatrix _Matrix;
        public object BusinessObject
        {
            get;
            set;
        }
        public DataMatrixExtermumsShape(DataMatrix matrix)
        {
            _Matrix = matrix;
            this._Extremums = DataMatrixLocalExtremumFinder.Find(_Matrix, 10);
        }

        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            foreach (var extremum in this._Extremums)
            {
                PointShape p = new PointShape(_Matrix.Projection.PointToPos(extremum.Pt));
                p.Color = GenColor.White;
                p.SizePixel =5;
                p.Draw(canvas, genGraphics);
                    
            }
        }

        public BoundingBox BoundingBox => _Matrix.BoundingBox;

        public void Dispose()
        {
            _Matrix = null;
        }
    }
}
