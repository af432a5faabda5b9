/*
 * Contract for water temperature at a surf spot, either near one date or as dated values over a
 * period.
 */
using System;
using System.Collections.Generic;
using Obviria.Core;
using Obviria.CoreUnits;

namespace Obviria.DAL
{
    public interface IWaterTemperatureDAL
    {
        Temperature GetWaterTemperature(int surfSpotFID, DateTime aboutDate);
        List<Tuple<DateTime, Temperature>> GetWaterTemperatures(int surfSpotFID, DateMinMax period);
    }

}
