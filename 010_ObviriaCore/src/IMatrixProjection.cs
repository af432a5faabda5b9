/*
 * Declares conversions between grid points and latitude/longitude positions, an approximate pixel
 * size in meters for a given grid row, and coefficients.
 */
namespace Obviria.Core
{
    public interface IMatrixProjection
    {
        LatLon PointToPos(Point2DF pt);
        Point2D PosToPoint(LatLon position);
        Point2DF PosToPointF(LatLon position);
        double GetApproximatePixelSizeMeter(int yInGrid);
        double[] Coefficients { get; }       
    }
}
