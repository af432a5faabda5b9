/*
 * Declares geographic helpers for a spot position: coast headings, nearest model grid points,
 * matching data models, time zones, coast distances and surf zones.
 */
using System;
using System.Collections.Generic;
using ReefExplorer;
using Obviria.Core;
using Obviria.CoreUnits;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface ISpotTools
    {
        /// <summary>
        /// Returns a bool and fills both the local and the global heading through out parameters.
        /// useWeightMethod defaults to true.
        /// </summary>
        bool ComputeCoastHeadingWithGeodas(LatLon spotPosition, out Angle localCoastHeading, out Angle globalCoastHeading, bool useWeightMethod = true);
        Point2D ComputeNearestModelPointAccordingToCoast(DataModel model, Angle coastHeading, LatLon position);
        /// <summary>
        /// This overload takes a DataMatrix directly instead of a DataModel.
        /// </summary>
        Point2D ComputeNearestModelPointAccordingToCoast(Angle coastHeading, LatLon position, DataMatrix swellMatrix);
        
        List<DataModel> GetDataModelFromPosition(LatLon position, bool waveOnly);
        /// <summary>
        /// The IANA name comes back through the out parameter, beside the returned TimeZoneInfo.
        /// </summary>
        TimeZoneInfo GetTimeZoneFromPosition(LatLon position, out string iana);

        ICoastDistanceComputer CreateCoastDistanceComputer(BoundingBox areaOfSearch);
        List<Tuple<LatLon, Distance>> GetCoastDistancesFromBB(BoundingBox bb, Distance maxDistance, Angle searchDirection, Angle DeltaSeachAngle, int numberOfPointsPerSide, bool ceilToMaxDistance);
        /// <summary>
        /// Takes the same arguments as GetCoastDistancesFromBB but returns a
        /// ConditionsAtBoundary&lt;Distance&gt; instead of a list of position and distance tuples.
        /// </summary>
        ConditionsAtBoundary<Distance> GetCoastDistancesFromBB2(BoundingBox bb, Distance maxDistance, Angle searchDirection, Angle DeltaSeachAngle, int numberOfPointsPerSide, bool ceilToMaxDistance);
        
        SurfZone GetBestSurfZone(LatLon position);
    }
}
