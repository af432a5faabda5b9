/*
 * Declares a MetarStation store with an explicit Load, a list of all stations, and bool-returning
 * insert-or-update and delete.
 */
using System.Collections.Generic;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface IMetarStationDAL
    {
        List<MetarStation> AllStations { get; }
        bool InsertOrUpdate(MetarStation metarStation);
        /// <summary>
        /// Both deletion and GetStation are keyed by the string station id.
        /// </summary>
        bool Delete(string stationId);
        MetarStation GetStation(string stationID);
        void Load();
    }
}
