/*
 * Obsolete contract for drawing a layer onto a geo canvas with graphics.
 */
using Obviria.CoreGeo;
using GenDrawing;

namespace Obviria.CoreGeo;

[Obsolete("Ne plus utiliser cette interface")]
public interface IGeoLayerObsoletDrawing
{
    void ObsoletDraw(IGeoCanvas canvas, GenGraphics graphics);
}
