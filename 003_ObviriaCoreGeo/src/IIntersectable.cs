/*
 * Lets an object report whether a position hits it and at what pixel distance.
 */
using Obviria.Core;

namespace Obviria.CoreGeo;

public interface IIntersectable
{
    public bool Intersects(IGeoCanvas canvas, LatLon pt, out double distancePixel);
}
