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

        /// <summary>
        /// Stores an encoded tile of the given content type; false on failure.
        /// </summary>
        bool InsertOrUpdate(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key, System.IO.Stream stream, string contentType);

        bool InsertOrUpdate(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key, global::GenDrawing.GenBitmap bitmap);

        bool SetExpiration(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key, System.TimeSpan timeToLive);

        /// <summary>
        /// Relative path under which the tile is stored.
        /// </summary>
        string ParametersToPath(ChartSource chartSource, bool seaClip, VirtualEarthTileKey key);
    }
}
