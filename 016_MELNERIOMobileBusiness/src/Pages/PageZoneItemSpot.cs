/*
 * A row for one surf spot. Its tile image URI points to the server's surfometer tile endpoint, at
 * a square size given in pixels.
 */
using System;

namespace MELNERIO.Mobile.Business.Pages
{
    public class PageZoneItemSpot : PageZoneItemBase
    {
        public SurfSpot SurfSpot { get; private set; }

        public PageZoneItemSpot(SurfSpot surfSpot, int tileSizePixel)
            : base(surfSpot.Name, null)
        {
            // See https://developer.xamarin.com/guides/xamarin-forms/user-interface/images/ to know how to charge an image in Xamarin
            SurfSpot = surfSpot;
             {
                // Width and Height both take tileSizePixel, so the 128 passed from PageZones
                // requests a 128x128 tile covering three days. The spot is identified here by
                // ShortName, not Name.
                String url = Magma.ObviriaRootUrl + $"/Surfometer/SurfometerTile?SpotName={SurfSpot.ShortName}&Width={tileSizePixel}&Height={tileSizePixel}&NumberOfDays=3&SkyOverlayColor=44FFFFFF&Plateform={Magma.Plateform}&designAlexSample=true";
                TileImageUri = new Uri(url);
            }

        }


    }
}
