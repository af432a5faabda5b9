/*
 * Disposable shape that reports its bounding box and draws onto an IGeoCanvas.
 */
using System;
using Obviria.Core;

namespace Obviria.CoreGeo
{
    public interface IShape : IDisposable
    {
        void Draw(IGeoCanvas canvas, GenDrawing.GenGraphics genGraphics);
        BoundingBox BoundingBox { get; }
    }
}
