// Stand-in for the Ninject container, which is not served: one binding of services to an implementation.
using System;

namespace Ninject
{
    internal class Binding
    {
        public Type[] Services { get; private set; }
        public Type Implementation { get; set; }
        public bool Singleton { get; set; }

        public Binding(params Type[] services)
        {
            Services = services;
        }
    }
}
