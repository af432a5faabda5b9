// Stand-in for the Ninject container, which is not served: marks the constructor to use and the properties to fill.
using System;

namespace Ninject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
    }
}
