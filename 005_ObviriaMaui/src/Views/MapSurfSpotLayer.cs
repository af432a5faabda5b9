using GenDrawing;
using MELNERIO.Mobile.Business;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.Shapes;
using IShape = Obviria.CoreGeo.IShape;

namespace Obviria.Maui.Views;

/// <summary>
/// The app's spots on the map: a white pin each, carrying its SurfSpot, and its name once the map
/// is zoomed in enough. Spots under FID 40 are old ones and not shown.
/// </summary>
public class MapSurfSpotLayer : GeoLayer
{
    static readonly float TEXT_APPEARANCE_LEVEL = 10;
    float _DpiMultiplicator;

    public MapSurfSpotLayer(float dpiMultiplicator)
    {
        _DpiMultiplicator = dpiMultiplicator;
        Priority = ChartLayerPriority.MIDLEARTH;
        Magma.SpotsOrZonesListChanged += OnDirty;
    }

    public override List<IShape> GetShapes(IGeoCanvas canvas)
    {
        var result = new List<IShape>();
        BoundingBox bb = canvas.BoundingBox;
        // Labels are shown from level 10 at 1x, later on denser screens.
        bool withNames = canvas.Level > TEXT_APPEARANCE_LEVEL + Math.Log(_DpiMultiplicator, 2);
        foreach (var spot in Magma.SurfSpotList ?? new SurfSpotList())
        {
            if (spot.FID < 40 || !bb.Contains(spot.Position))
                continue;
            result.Add(new PointShape(spot.Position) { SizePixel = 4 * _DpiMultiplicator, Color = GenColor.White, BusinessObject = spot });
            if (withNames)
                result.Add(new TextShape(spot.Position, "  " + spot.Name)
                {
                    HorizontalAlignment = GenStringAlignment.Near,
                    VerticalAlignment = GenStringAlignment.Center,
                    Color = GenColor.White,
                    TextHeightPixel = 12 * _DpiMultiplicator
                });
        }
        return result;
    }

    public override void Dispose()
    {
        Magma.SpotsOrZonesListChanged -= OnDirty;
        base.Dispose();
    }
}
