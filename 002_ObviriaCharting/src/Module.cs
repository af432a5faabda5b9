/*
 * Registers the charting services with Ninject. The geo-layer factory, tile producer, disk cache,
 * bitmap factory and tile provider are bound as single shared instances. Chart and the contextual
 * action get a new instance on each request.
 */
using Ninject.Modules;
using Obviria.BusinessInterfaces;
using Obviria.Core.Data;
using Obviria.BusinessObjects.Interfaces;

namespace Obviria.Charting
{
    public class Module : NinjectModule
    {
        public override void Load()
        {
            Logger.Debug("Binding Module Obviria.Charting");
           
            Bind<IGeoLayerFactory>().To<GeoLayerFactory>().InSingletonScope();
            Bind<ChartTileAzureProducer>().ToSelf().InSingletonScope();
            Bind<ChartTileDiskCache>().ToSelf().InSingletonScope();
            Bind<ISuperBitmapFactory>().To<SuperBitmapFactory>().InSingletonScope();
            Bind<Chart>().ToSelf();
            Bind<IContextualAction>().To<SurfSpotFromBeyondContextualAction>();
            // A single shared instance serves requests for both IChartTileUberProvider and the
            // concrete ChartTileUberProvider type.
            Bind<IChartTileUberProvider, ChartTileUberProvider>().To<ChartTileUberProvider>().InSingletonScope();
        }
    }
}
