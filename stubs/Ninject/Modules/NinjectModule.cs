// Stand-in for the Ninject container, which is not served: a module collects the bindings
// its Load() declares; the kernel takes them over when it loads the module.
using System.Collections.Generic;

namespace Ninject.Modules
{
    public abstract class NinjectModule
    {
        internal readonly List<Binding> Bindings = new List<Binding>();

        public virtual string Name
        {
            get { return GetType().FullName; }
        }

        public abstract void Load();

        public BindingSyntax<T> Bind<T>()
        {
            return Add<T>(new Binding(typeof(T)));
        }

        /// <summary>
        /// Binds both services to one implementation (one shared instance in singleton scope).
        /// </summary>
        public BindingSyntax<T1> Bind<T1, T2>()
        {
            return Add<T1>(new Binding(typeof(T1), typeof(T2)));
        }

        private BindingSyntax<T> Add<T>(Binding binding)
        {
            Bindings.Add(binding);
            return new BindingSyntax<T>(binding);
        }
    }
}
