/*
 * Declares METAR handling: key-value info for an airport, optionally read only from cache, plus
 * load and full-update calls.
 */
using System.Collections.Generic;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface IMetarManager
    {
        List<MetarKeyValue> GetMetarInfo(string airportId, bool onlyByCache);
        void Load();
        void UpdateAllMetars();
    }
}
