// Stand-in for the Ninject container, which is not served: thrown when a service cannot be built.
using System;

namespace Ninject
{
    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message)
        {
        }
    }
}
