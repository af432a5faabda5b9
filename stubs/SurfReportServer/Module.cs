// Stand-in for the back-end's Ninject module: MelnerioNinject loads the modules of the Obviria*.dll
// assemblies (this one is Obviria.SurfReportServer), so 007's WaterTemperatureWidgetViewModel gets
// the data folder's water temperatures.
using Ninject.Modules;
using Obviria.DAL;

namespace SurfReport
{
    public class Module : NinjectModule
    {
        public override void Load()
        {
            Bind<IWaterTemperatureDAL>().To<WaterTemperatureFiles>();
        }
    }
}
