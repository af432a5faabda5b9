/*
 * Declares storage of EcheanceRecord entries, keyed by date and model FID, with bool-returning add
 * and delete calls.
 */
using System;
using System.Collections.Generic;
using Obviria.BusinessObjects;

namespace Obviria.BusinessServices
{
    public interface IEchancesDAL
    {
        bool Add(EcheanceRecord echeance);

        bool Delete(DateTime echeanceDate, int modelFID);
        
        bool DeleteAllBefore(int modelFID, DateTime date);

        /// <summary>
        /// This overload has no model FID argument, unlike the one above it.
        /// </summary>
        bool DeleteAllBefore(DateTime date);

        List<EcheanceRecord> GetEcheances(int modelFID);

        /// <summary>
        /// Returns a nullable DateTime for the run date.
        /// </summary>
        DateTime? GetRunDate(DateTime echeanceDate, int modelFID);
    }
}
