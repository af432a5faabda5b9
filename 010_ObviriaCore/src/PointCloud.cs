using System.Collections.Generic;

namespace Obviria.Core
{
    /// <summary>
    /// Scattered positions with an altitude, such as soundings.
    /// </summary>
    public class PointCloud
    {
        public List<LatLon3D> Points { get; private set; } = new List<LatLon3D>();
    }
}
