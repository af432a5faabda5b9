/*
 * Declares building a DataMatrix from a bounding box alone, with no file name or size argument.
 */
using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
    public interface IGeodasDataMatrixCreator
    {
        DataMatrix CreateDataMatrix(BoundingBox boundingBox);
    }
}
