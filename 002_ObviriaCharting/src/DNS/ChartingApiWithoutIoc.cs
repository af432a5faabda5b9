/*
 * Builds two ready-made chart layers without going through the dependency container: a chart tile
 * layer served from the local disk cache, and a mini surf-spot layer over the given spot and zone
 * data.
 */
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Charting.Layers;
using Obviria.CoreGeo;
using Obviria.DAL;

namespace Obviria.Charting.DNS
{
    public static class ChartingApiWithoutIoc
    {
        public static GeoLayer CreateChartLayer(ChartSource chartSource, float biasTileLevel)
        {
            // Only a disk cache is given as a tile backend, and the flags below turn the remote
            // source off and the disk cache on.
            ChartTileUberProvider chartTileUberProvider = new ChartTileUberProvider(new ChartTileDiskCache(), null, null);
            chartTileUberProvider.UseAzureAsSource = false;
            chartTileUberProvider.UseDiskCache = true;
            ChartLayer2 geoLayer = new ChartLayer2(chartTileUberProvider);
            geoLayer.BiasLevel = biasTileLevel;
            geoLayer.ClipSea = false;
            geoLayer.Source = chartSource;
            geoLayer.Visible = true;
            return geoLayer;
        }

        public static GeoLayer CreateMiniSurfSpotLayer(ISurfSpotDAL spotDAL, ISurfZoneDAL zoneDAL, float dpiMumtiplicator)
        {
            return new MiniSurfSpotLayer(spotDAL, zoneDAL, dpiMumtiplicator);
        }
    }
}
