/*
 * Declares a read-write list of DataTypeAlternatives to download.
 */
using Obviria.Core;

namespace Obviria.BusinessInterfaces
{
    public interface ITypeToDownloadable
    {
        System.Collections.Generic.List<DataTypeAlternatives> TypesToDownload { get; set; }
    }
}
