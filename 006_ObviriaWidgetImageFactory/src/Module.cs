/*
 * Ninject module that binds ISurfometerFactory to SurfometerFactory and IGribImageCreator to
 * GribImageCreator, logging a debug line when it loads.
 */
using Ninject.Modules;
using Obviria.BusinessInterfaces;
using Obviria.Core.Data;

namespace Obviria.WidgetImageFactory
{
    public class Module : NinjectModule
    {
        public override void Load()
        {
            Logger.Debug("Binding Module Obviria.WidgetImageFactorySkia");

            Bind<ISurfometerFactory>().To<SurfometerFactory>();
            Bind<IGribImageCreator>().To<GribImageCreator>();
        }
    }
}
