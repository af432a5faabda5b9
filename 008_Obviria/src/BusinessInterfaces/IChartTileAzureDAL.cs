using GenDrawing;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
    public interface IChartTileAzureDAL
    {
        /// <summary>
        /// Fetches one tile bitmap by chart source and tile key, with seaClip also part of the
        /// request.
        /// </summary>
        global::GenDrawing.GenBitmap Get(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key);
    }
}
