/*
 * Declares reading area outlines and multi-level point clouds for a bounding box, selected by
 * PimapLevel.
 */
using System.Collections.Generic;
using Obviria.Core;
using Obviria.CoreUnits;

namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// LevelMin and Level1 share 1, so Level2 to Level7 take 2 to 7 and LevelMax equals 7. Casting
    /// 0 gives no named member.
    /// </summary>
    public enum PimapLevel
    {
        LevelMin = 1,
        Level1 = 1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6,
        Level7,
        LevelMax = Level7,
    };

    public interface IPimapAccessor
    {
        List<List<LatLon>> GetAreas(BoundingBox canvasBoundingBox, PimapLevel level, int label);

        List<PointCloud> CreatePointCloudMultiLevels(BoundingBox canvasBoundingBox,
            PimapLevel maxLevel,
            Altitude coastlineAltitude,
            Altitude intertidalAltitude);
    }
}
