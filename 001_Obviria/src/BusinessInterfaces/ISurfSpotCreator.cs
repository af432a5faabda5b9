/*
 * Declares creating and removing surf spots, and finding the wave models that apply at a position.
 */
using System;
using System.Collections.Generic;
using ReefExplorer;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
    public interface ISurfSpotCreator
    {
        /// <summary>
        /// stationsCreations returns Func&lt;bool&gt; steps for the caller to invoke. country
        /// defaults to France.
        /// </summary>
        SurfSpot CreateSurfSpot(LatLon position, string name, string shortName, out List<Func<bool>> stationsCreations, string country = "France");
        SurfSpot CreateSurfSpot(LatLon position, string name, string shortName, Angle offshoreHeading, out List<Func<bool>> stationsCreations, string country = "France");
        bool RemoveSurfSpot(int surfSpotFID);
        /// <summary>
        /// The Mediterranean flag comes back through an out parameter.
        /// </summary>
        List<DataModel> FindWaveModels(LatLon position, out bool isMediteraneanZone);
    }
}
