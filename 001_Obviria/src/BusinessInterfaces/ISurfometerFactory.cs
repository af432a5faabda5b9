/*
 * Declares drawing surfometer bitmaps for one day or for several days of SurfSpotData.
 */
using GenDrawing;
using Obviria.Core;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// NoLegend is 0, so a default SurfometerLegendType is NoLegend.
    /// </summary>
    public enum SurfometerLegendType
    {
        NoLegend,
        Thin,
        Large
    }

    public interface ISurfometerFactory
    {
        /// <summary>
        /// width and height default to -1 when the caller omits them.
        /// </summary>
        GenBitmap CreateSurfometer(SurfSpotData allData, SuperDate day, bool isLegend, SurfometerOptions options, int width = -1, int height = -1);
        GenBitmap CreateSuperImage(SurfSpotData allData, int nbDays, Size2D bitmapSize, SurfometerLegendType legendType, bool displayDayNames, SurfometerOptions options);
    }
}
