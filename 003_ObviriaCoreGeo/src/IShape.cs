/*
 * Defines a disposable, drawable map shape with a bounding box and an attached business object.
 */
using Obviria.Core;
using GenDrawing;

namespace Obviria.CoreGeo;

public interface IShape : IDisposable
{
    object BusinessObject { get; }

    void Draw(IGeoCanvas canvas, GenGraphics genGraphics);

    BoundingBox BoundingBox { get; }
}
