using System;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// The server addresses the app reads, under Magma.ObviriaRootUrl.
    /// </summary>
    public static class MELNERIOUrls
    {
        public static Uri GetZoneAndSpotsUri(bool includeWorldClass)
        {
            return new Uri($"{Magma.ObviriaRootUrl}/WebApi/ZonesAndSpots?IncludeWorldClass={includeWorldClass}&Plateform={Magma.Plateform}");
        }

        /// <summary>
        /// The spot's forecast bundle, in SurfSpotDataSerializer2000's text.
        /// </summary>
        public static Uri GetSurfSpotDataUri(int spotFid)
        {
            return SpotUri("SurfSpotData", spotFid);
        }

        /// <summary>
        /// The spot's hour-by-hour table, WAWTableViewModel JSON.
        /// </summary>
        public static Uri GetWAWTableUri(int spotFid)
        {
            return SpotUri("WAWTable", spotFid);
        }

        /// <summary>
        /// The spot's days (tides, coefficient, stars, comment), the spot XML.
        /// </summary>
        public static Uri GetSpotDaysUri(int spotFid)
        {
            return SpotUri("SpotDays", spotFid);
        }

        public static Uri GetSunSetRiseUri(int spotFid)
        {
            return SpotUri("SunSetRise", spotFid);
        }

        public static Uri GetContactSupportUri()
        {
            return new Uri($"{Magma.ObviriaRootUrl}/WebApi/ContactSupport?Plateform={Magma.Plateform}");
        }

        static Uri SpotUri(string name, int spotFid)
        {
            return new Uri($"{Magma.ObviriaRootUrl}/WebApi/{name}?SpotId={spotFid}&Plateform={Magma.Plateform}");
        }
    }
}
