/*
 * Describes a map canvas that converts positions to pixels and back, for single points and for
 * boxes, and exposes its size, visible box, pixel size, scale and level.
 */
using Obviria.Core;

namespace Obviria.CoreGeo;

public interface IGeoCanvas
{
    Point2DF PosToPixel(LatLon position);

    /// <summary>
    /// Also hands back a second pixel rectangle through the out parameter; TinShape discards it.
    /// </summary>
    Rectangle2DF PosToPixel(BoundingBox boundingBox, out Rectangle2DF secondaryPixelRectangle);

    Rectangle2DF PosToPixelNewSchool(BoundingBox boundingBox, out Rectangle2DF secondaryPixelRectangle);

    LatLon PixelToPos(Point2DF pixel);

    BoundingBox PixelToPos(Rectangle2DF pixelRectangle);

    Size2D CanvasSize { get; }

    BoundingBox BoundingBox { get; }


    /// <summary>
    /// TinShape compares this value against its display thresholds.
    /// </summary>
    float PixelSize { get; }


    double WholeDocumentWidth { get; }

    GeoCanvasScale GeoCanvasScale { get; }

    double Level { get; }
}
