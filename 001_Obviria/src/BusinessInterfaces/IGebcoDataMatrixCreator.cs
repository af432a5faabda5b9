/*
 * Declares reading a .nc file by name, either as a DataMatrix of a requested size over an
 * approximate bounding box or only as its size.
 */
using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
    public interface IGebcoDataMatrixCreator
    {
        DataMatrix GetMatrix(string ncFileName, BoundingBox approximateBoundingBox, Size2D destinationSize);
        Size2D GetMatrixSize(string ncFileName);
    }
}
