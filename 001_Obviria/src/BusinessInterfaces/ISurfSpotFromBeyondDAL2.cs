/*
 * Declares a SurfSpotFromBeyond store with a Load step, a list of all entries and a batch
 * insert-or-update.
 */
using System.Collections.Generic;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface ISurfSpotFromBeyondDAL2
    {
        List<SurfSpotFromBeyond> All { get; }
        void InsertOrUpdate(List<SurfSpotFromBeyond> bos);
        void Load();
    }
}
