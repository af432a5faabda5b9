// Stand-in for the Ninject container, which is not served: Get<T>() as the code calls it on IKernel.
namespace Ninject
{
    public static class ResolutionExtensions
    {
        public static T Get<T>(this IKernel kernel)
        {
            return (T)kernel.Resolve(typeof(T));
        }
    }
}
