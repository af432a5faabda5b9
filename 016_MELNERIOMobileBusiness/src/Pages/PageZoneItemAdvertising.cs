/*
 * Advertising row: the campaign name is the row text, the ad image is its picture, and the link
 * target is kept in _Uri through a write-only property.
 */
using System;

namespace MELNERIO.Mobile.Business.Pages
{
	public class PageZoneItemAdvertising : PageZoneItemBase
	{
        #region Propriétés

        private Uri _Uri;

        private Uri DestinationWebPage
        {
            set { _Uri = value; }
        }

        #endregion


        #region Constructeur


        public PageZoneItemAdvertising(String campaignName, Uri imageUrl, Uri destinationWebPage)
            : base(campaignName, imageUrl)
        {
            DestinationWebPage = destinationWebPage;
        }

        #endregion


	}
}
