using Ninject;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Obviria.Core.Data;

namespace Obviria.BusinessObjects
{
    public static class MelnerioNinject
    {
        private static IKernel _Kernel;


        /// <summary>
        /// Loads modules from assemblies matching Obviria*.dll in the working folder. Any exception
        /// is logged and not rethrown, so Get then runs on whatever kernel state remains.
        /// </summary>
        static MelnerioNinject()
        {
            try
            {
                _Kernel = new global::Ninject.StandardKernel();
                var file2 = Directory.EnumerateFiles(Environment.CurrentDirectory).ToList();
                _Kernel.Load("Obviria*.dll");

                var list = _Kernel.GetModules();
                string text = "Modules found by Ninject : ";
                foreach (var item in list)
                {
                    text += item.Name + " ";
                }
            }
            catch (Exception e)
            {
                Logger.Error("Exception in static MelnerioNinject()", e);
            }
        }

        /// <summary>
        /// Resolves T from the shared kernel built in the static constructor.
        /// </summary>
        public static T Get<T>()
        {
            return _Kernel.Get<T>();
        }

    }
}
