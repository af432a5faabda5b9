/*
 * Declares building SurfSpotData for a spot and filtering a SwellList for it, with nullable
 * reference annotations enabled.
 */
#nullable enable

using System.Collections.Generic;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface ISurfSpotDataFactory
    {
        /// <summary>
        /// Both model lists default to null, and the window defaults to one day before today and
        /// seven after.
        /// </summary>
        SurfSpotData CreateSurfSpotData(SurfSpot surfSpot, List<int>? swellModels = null, List<int>? weatherModels = null, int numberOfDaysBeforeToday = 1, int numberOfDaysAfterToday = 7);
        SwellList FilterAndProcessSwells(SwellList multiSwell, SurfSpot surfSpot);
    }
}
