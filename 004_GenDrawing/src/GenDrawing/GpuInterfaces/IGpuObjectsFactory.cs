using Obviria.Core;

namespace GenDrawing.GpuInterfaces
{
    /// <summary>
    /// Makes the drawing objects of a GPU back-end; the program sets one through
    /// GpuObjectsFactoryInstance.SetInstance at start.
    /// </summary>
    public interface IGpuObjectsFactory
    {
        /// <summary>
        /// context is the back-end's drawing context, null for none.
        /// </summary>
        IGpuChartMaker CreateGpuChartMaker(Size2D size, object context);
    }
}
