/*
 * Contract for looking up buoy station data, optionally from cache only, and for finding stations
 * within a distance of a position.
 */
using System.Collections.Generic;
using ReefExplorer;
using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
    public interface IBuoyManager
    {
        BusinessObjects.BuoyData GetStationData(string number, bool cacheOnly);
        List<BusinessObjects.BuoyStation> GetNearestCetmefStations(LatLon ll, Distance maxDistance);
    }
}
