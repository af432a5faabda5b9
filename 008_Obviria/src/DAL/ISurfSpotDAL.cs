/*
 * Contract exposing the full list of surf spots.
 */
using Obviria.BusinessObjects;
using System.Collections.Generic;

namespace Obviria.DAL
{
    public interface ISurfSpotDAL
    {
        List<SurfSpot> All { get; }
    }
}
