using Obviria.Core;

namespace GenDrawing.GpuInterfaces
{
    /// <summary>
    /// Factory of chart makers that draw on the CPU, for platforms without a GPU back-end; the
    /// context is not used.
    /// </summary>
    public class SoftwareGpuObjectsFactory : IGpuObjectsFactory
    {
        public IGpuChartMaker CreateGpuChartMaker(Size2D size, object context)
        {
            return new SoftwareGpuChartMaker(size);
        }
    }
}
