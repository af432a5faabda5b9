/*
 * Declares a projection that exposes only its coefficients, as a double array.
 */
namespace Obviria.Core
{
    public interface IAffineProjection
    {
        double[] Coefficients { get; }
    }
}
