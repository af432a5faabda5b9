/*
 * Serves a fixed set of shapes supplied at construction: GetShapes hands back the same list for
 * any canvas, and the name passed in is read and written through Group, which GeoLayerCollection
 * matches in GetByName and RemoveByName.
 */
using Obviria.Core;

namespace Obviria.CoreGeo
{
    /// <summary>
    /// A generic layer made with one or several list of shapes all drawn with same properties
    /// </summary>
    public class GenericGeoLayer : GeoLayer
    {
        List<IShape> _Shapes;   // What's inside the layer
        String _Name;

        /// <summary>
        /// Only the single-shape constructor sets this, so layers built otherwise report no
        /// data-matrix value at the cursor.
        /// </summary>
        DataMatrix _DataMatrixForCursor = null;
        public override DataMatrix GetDataMatrixForCursor()
        {
            return _DataMatrixForCursor;
        }


        // ----------------------
        #region Common constructor tasks

        public GenericGeoLayer(IShape shape, String name, DataMatrix dataMatrixForCursor = null)
        {
            if (shape == null)
                throw new Exception();

            _Shapes = new List<IShape>();
            _Shapes.Add(shape);
            _Name = name;
            _DataMatrixForCursor = dataMatrixForCursor;
        }

        public GenericGeoLayer(IShape shape1, IShape shape2, String name)
        {
            if (shape1 == null)
                throw new Exception();
            if (shape2 == null)
                throw new Exception();

            _Shapes = new List<IShape>();
            _Shapes.Add(shape1);
            _Shapes.Add(shape2);
            _Name = name;
        }

        public GenericGeoLayer(List<IShape> shapes, String name)
        {
            if (shapes == null)
                throw new Exception();

            // The caller's list is stored by reference, so later changes to it appear in
            // GetShapes; an empty list is accepted.
            _Shapes = shapes;
            _Name = name;
        }

        #endregion


        #region IViewLayer
        public override String Group
        {
            get => _Name;
            set => _Name = value;
        }

        /// <summary>
        /// The canvas argument is ignored.
        /// </summary>
        public override List<IShape> GetShapes(IGeoCanvas canvas)
        {
            return _Shapes;
        }
        #endregion
    }
}
