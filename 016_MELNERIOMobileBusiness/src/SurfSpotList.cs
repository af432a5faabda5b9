using System.Collections.Generic;
using System.Linq;

namespace MELNERIO.Mobile.Business
{
    public class SurfSpotList : List<SurfSpot>
    {
        /// <summary>
        /// The spot of this FID, or null.
        /// </summary>
        public SurfSpot Get(int fid)
        {
            return this.FirstOrDefault(spot => spot.FID == fid);
        }
    }
}
