// Stand-in for the Ninject container, which is not served: the kernel members the code calls.
using System;
using System.Collections.Generic;
using Ninject.Modules;

namespace Ninject
{
    public interface IKernel
    {
        void Load(string filePattern);
        IEnumerable<NinjectModule> GetModules();
        object Resolve(Type service);
    }
}
