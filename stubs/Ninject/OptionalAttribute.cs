// Stand-in for the Ninject container, which is not served: a constructor parameter that gets null when it cannot be resolved.
using System;

namespace Ninject
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public class OptionalAttribute : Attribute
    {
    }
}
