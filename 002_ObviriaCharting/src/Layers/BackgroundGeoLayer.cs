/*
 * A background layer, visible by default, that fills the whole canvas with black through the
 * obsolete drawing interface, sized from the canvas.
 */
using GenDrawing;
using Obviria.Charting;
using Obviria.CoreGeo;
using Obviria.Core;

namespace Obviria.Charting.Layers;

public class BackgroundGeoLayer : GeoLayer, IGeoLayerObsoletDrawing
{
    public BackgroundGeoLayer() 
    {
        Priority =ChartLayerPriority.Background;
        Group = "Background Black";
        Visible = true;
    }

    public void ObsoletDraw(IGeoCanvas canvas, GenGraphics graphics)
    {
        graphics.FillRectangle(new Rectangle2D(canvas.CanvasSize), GenColor.Black);
    }
}
