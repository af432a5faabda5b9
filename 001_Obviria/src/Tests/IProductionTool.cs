/*
 * Declares a single contract whose one member, DoIt, takes no arguments and returns nothing.
 */
namespace Obviria.Tests
{
    public interface IProductionTool
    {
        void DoIt();
    }
}
