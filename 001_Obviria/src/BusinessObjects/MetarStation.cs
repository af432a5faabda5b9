/*
 * Weather station record whose id, name and position are tagged for JSON output. Position is
 * rebuilt from the stored degree values on every read.
 */
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    public class MetarStation
    {
        public double LatDeg { get; set; }
        public double LonDeg { get; set; }

        [MelnerioJSonOnlyFID]
        [MelnerioJSon]
        public string StationID { get; set; }
        [MelnerioJSon]
        public string StationName { get; set; }

        [MelnerioJSon]
        public LatLon Position { get { return new LatLon(LatDeg, LonDeg); } }
    }
}
