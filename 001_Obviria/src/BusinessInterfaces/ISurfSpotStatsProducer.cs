/*
 * Declares filling stats for all spots for one month, optionally storing them again.
 */
using System;

namespace Obviria.BusinessInterfaces
{
    public interface ISurfSpotStatsProducer
    {
        void FillStatsAllSpotsOneMonth(DateTime month, bool storeAgainIfAlreadyInDb);
    }
}
