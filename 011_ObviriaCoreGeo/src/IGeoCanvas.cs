/*
 * Map canvas that turns a LatLon into a pixel point and reports its size, visible bounds and
 * level.
 */
using GenDrawing;
using Obviria.Core;
using Obviria.Core.VELVETO.Maps;

namespace Obviria.CoreGeo
{
    public interface IGeoCanvas
    {
        Point2DF PosToPixel(LatLon position);

        Size2D CanvasSize { get; }
        BoundingBox BoundingBox { get; }
        double Level { get; }
    }

}
