namespace Obviria.CoreGeo;

/// <summary>
/// Finest view scales at which a layer draws a level of detail, named by the width of the view
/// (about 400 pixels): compared with IGeoCanvas.GeoCanvasScale, which grows as the view zooms out.
/// </summary>
public static class DetailLevel
{
    public const GeoCanvasScale DETAIL_LEVEL_3_10km = GeoCanvasScale.SuperLocal;
    public const GeoCanvasScale DETAIL_LEVEL_5_50km = GeoCanvasScale.Local;
    public const GeoCanvasScale DETAIL_LEVEL_7_200km = GeoCanvasScale.Intermediate;
}
