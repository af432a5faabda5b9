// Part of the ad-service stand-in (see AdvertisingManager): one image of a campaign.
using System;

namespace MELNERIO.Mobile.Business
{
    public class AdvertisingTile
    {
        public Uri Uri { get; set; }
    }
}
