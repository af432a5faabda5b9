/*
 * Contract for building the land region of a chart from its projection and bitmap size.
 */
using Obviria.Core;
using GenDrawing;

namespace Obviria.BusinessInterfaces
{
    public interface IChartLandMasker
    {
        GenRegion CreateLandRegion(IMatrixProjection projection, Size2D bitmapSize);
    }
}
