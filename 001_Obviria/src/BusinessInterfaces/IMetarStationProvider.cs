/*
 * Declares getting a list of MetarStation entries for a file name passed as MetarFile.
 */
using System.Collections.Generic;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface IMetarStationProvider
    {
        List<MetarStation> GetStations(string MetarFile);
    }
}
