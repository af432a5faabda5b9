/*
 * Declares the SwellStats store, where each record is keyed by data model FID, grid point and
 * month date. Calls for delete, existence and insert-or-update report through a bool.
 */
using System;
using Obviria.Core;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Allow read/write the stats table
    /// </summary>
    public interface ISurfSpotStatDAL
    {
        bool Delete(int dataModelFID, Point2D pointInGrid, DateTime monthDate);

        SwellStats Get(int dataModelFID, Point2D gridPoint, DateTime monthDate);
        /// <summary>
        /// This overload reads across a date range instead of a single month date.
        /// </summary>
        SwellStats Get(int dataModelFID, Point2D pointInGrid, DateTime minDate, DateTime maxDate);

        bool Has(int dataModelFID, Point2D pointInGrid, DateTime monthDate);

        bool InsertOrUpdate(SwellStats swellStats);
    }
}
