/*
 * Declares drawing a GenBitmap of a SwellPolar at a requested size.
 */
using GenDrawing;
using Obviria.Core;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface ISuperBitmapFactory
    {
        GenBitmap CreatePolarBitmap(SwellPolar swellPolar, Size2D bitmapSize);
    }
}
