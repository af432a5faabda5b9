using System;
using System.Linq;
using GenDrawing;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// The thumbnail of a zone, from its ImageUrl: the cached copy, else downloaded.
    /// </summary>
    public static class ZoneThumbnailAccessor
    {
        /// <summary>
        /// Null when the zone is unknown or its image can't be had.
        /// </summary>
        public static GenBitmap GetZoneThumbnail(int zoneFid)
        {
            try
            {
                var zone = Magma.SurfZoneList?.FirstOrDefault(z => z.FID == zoneFid);
                if (zone == null || string.IsNullOrEmpty(zone.ImageUrl))
                    return null;
                var result = Magma.HttpDownloader.GetFile(new Uri(zone.ImageUrl), true, false);
                return result == null ? null : GenBitmap.FromStream(result.Stream);
            }
            catch (Exception ex)
            {
                MobileLogger.LogError("ZoneThumbnailAccessor.GetZoneThumbnail " + ex.Message);
                return null;
            }
        }
    }
}
