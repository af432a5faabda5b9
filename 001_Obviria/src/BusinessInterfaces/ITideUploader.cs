/*
 * Holds two interfaces: one reads TideStation lists from a harmonic file, the other uploads tides
 * and returns an int from its station check.
 */
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface ITideStationProvider
    {
        System.Collections.Generic.List<TideStation> GetStations(string harmonicFile);
    }
    public interface ITidesUploader
    {
        void UploadTides();
        int CheckAllStationsNonRegression();
    }
}
