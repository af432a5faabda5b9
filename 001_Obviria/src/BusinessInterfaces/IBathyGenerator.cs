using Obviria.Core;
using Obviria.CoreUnits;

namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Makes a bathymetry grid; implemented by the back-end.
    /// </summary>
    public interface IBathyGenerator
    {
        /// <summary>
        /// Bottom altitudes over the grid, relative to the given sea level.
        /// </summary>
        DataMatrix CreateBathyMatrix(GeoGrid grid, Altitude seaLevel);
    }
}
