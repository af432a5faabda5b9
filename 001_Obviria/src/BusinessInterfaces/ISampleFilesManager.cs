/*
 * Declares per-model sample file access. In both the path lookup and the matrix lookup, the isMask
 * flag selects the mask or non-mask variant for a data model FID.
 */
using System.Collections.Generic;
using Obviria.Core;
using Obviria.BusinessObjects;

namespace Obviria.BusinessInterfaces
{
    public interface ISampleFilesManager
    {
        string GetSampleFilePath(int dataModelFID, bool isMask);
        DataMatrix GetSampleFile(int dataModelFID, bool isMask);
        void SynchronizeFromAzure();
        bool CheckDataModelProjection();
        List<string> GetLoadedModels(bool isMask);
    }
}
