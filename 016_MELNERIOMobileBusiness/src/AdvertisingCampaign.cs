// Part of the ad-service stand-in (see AdvertisingManager): the shape of a campaign as the pages
// read it; none is ever made here.
using System;

namespace MELNERIO.Mobile.Business
{
    public class AdvertisingCampaign
    {
        public string CampainName { get; set; }

        public Uri Link { get; set; }

        /// <summary>
        /// The campaign's image closest to sizePixel, or null.
        /// </summary>
        public AdvertisingTile GetBestTile(int sizePixel)
        {
            return null;
        }
    }
}
