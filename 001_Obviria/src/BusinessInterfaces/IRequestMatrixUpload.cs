/*
 * Declares one event whose payload is a tuple of a DataMatrixList paired with an IDownloader.
 */
using System;
using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
    public interface IRequestMatrixUpload
    {
        event Action<(DataMatrixList, IDownloader)> RequestMatrixUpload;
    }
}
