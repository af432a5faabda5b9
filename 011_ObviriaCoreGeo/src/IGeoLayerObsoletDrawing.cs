/*
 * Drawing contract: a layer paints onto a GenGraphics, given an IGeoCanvas.
 */
using GenDrawing;
using Obviria.Core;
using Obviria.Core.VELVETO.Maps;

namespace Obviria.CoreGeo
{
    public interface IGeoLayerObsoletDrawing
    {
        void ObsoletDraw(IGeoCanvas canvas, GenDrawing.GenGraphics graphics);
    }

}
