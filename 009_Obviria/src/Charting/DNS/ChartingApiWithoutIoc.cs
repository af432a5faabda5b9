/*
 * Builds map layers without a dependency-injection container: a chart layer that draws tiles of
 * the given chart source from a disk-cached tile provider, and a surf spot pin layer backed by the
 * given data-access objects.
 */
using GenDrawing;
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
            // The provider is set to serve tiles from the disk cache only, with the remote source
            // turned off and its other two constructor arguments null.
            var tileProvider = new ChartTileUberProvider(new ChartTileDiskCache(), null, null);
            {
                tileProvider.UseAzureAsSource = false;
                tileProvider.UseDiskCache = true;
            }

            return new ChartLayer2(tileProvider)
            {
                BiasLevel = biasTileLevel,
                ClipSea = false,
                Source = chartSource,
                Visible = true
            };
        }

        public static GeoLayer CreateMiniSurfSpotLayer(ISurfSpotDAL spotDAL, ISurfZoneDAL zoneDAL)
        {
            return new MiniSurfSpotLayer(spotDAL, zoneDAL);
        }
    }
}
