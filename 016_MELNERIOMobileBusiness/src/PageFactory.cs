/*
 * Turns a selected business object into the page that shows it, and records the choice in
 * Magma.Preferences as the startup selection. A SurfZone yields a PageSpots and stores whether it
 * is the favorites zone. A SurfSpot yields one of two surfometer pages, chosen by
 * CompilationOptions.HasSurfometer2022, and stores its FID. Any other object, including null,
 * yields null and changes nothing.
 */
using MELNERIO.Mobile.Business.Pages;

namespace MELNERIO.Mobile.Business
{
    public static class PageFactory
    {
        public static Page CreateFromBusinessObject(object o)
        {
            Page page = null;
            if(o is SurfZone)
            {
                var zone = o as SurfZone;
                page = new PageSpots(zone);

                //Keep the last selected surf spot as the startup
                bool isFavorite = zone.FID == SurfZone.Favorite.FID;
                // Preferences are written only when the stored value changes, so reselecting the
                // same zone or spot writes nothing.
                if (isFavorite != Magma.Preferences.StartupSurfSpotIsFavorite_v22)
                {
                    Magma.Preferences.StartupSurfSpotIsFavorite_v22 = isFavorite;
                    PreferencesDAL.WritePreferences(Magma.Preferences);
                }
            }
            else if (o is SurfSpot)
            {
                var spot = o as SurfSpot;
                if (CompilationOptions.HasSurfometer2022)
                {
                    page = new PageSurfometerWaw(spot);
                }
                else
                {
                    page = new PageSurfometer(spot);
                }

                //Keep the last selected surf spot as the startup
                int spotFid = spot.FID;
                if (spotFid != Magma.Preferences.StartupSurfSpotFID_v22)
                {
                    Magma.Preferences.StartupSurfSpotFID_v22 = spotFid;
                    PreferencesDAL.WritePreferences(Magma.Preferences);
                }
            }
            return page;
        }
    }
}
