/*
 * Ninject module that registers SuperSelection as a singleton, so every resolver shares one
 * selection and its Changed event.
 */
using Ninject.Modules;
using Obviria.Core.Data;

namespace Obviria.BusinessObjects
{
    public class Module : NinjectModule
    {
        public override void Load()
        {
            Logger.Debug("Binding Module Obviria.Business");
            Bind<SuperSelection>().ToSelf().InSingletonScope();
        }
    }
}
