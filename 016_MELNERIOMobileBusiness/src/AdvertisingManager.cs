// Stand-in for the ad service, which is not rebuilt here: it never has a campaign, so the pages take
// their no-advert path.
namespace MELNERIO.Mobile.Business
{
    public class AdvertisingManager
    {
        /// <summary>
        /// The campaign to show now; always null here.
        /// </summary>
        public AdvertisingCampaign GetCurrentCampaign()
        {
            return null;
        }
    }
}
