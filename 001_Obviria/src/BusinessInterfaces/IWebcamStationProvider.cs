/*
 * Declares listing webcam stations, either all of them or those near a position.
 */
using System.Collections.Generic;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
    public interface IWebcamStationProvider
    {
        List<WebcamStation> GetAllStations();
        /// <summary>
        /// maxDistanceKm is a double in kilometres.
        /// </summary>
        List<WebcamStation> FindNearest(LatLon position, double maxDistanceKm);
    }
}
