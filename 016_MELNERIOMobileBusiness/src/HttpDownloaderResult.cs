using System.IO;
using MELNERIO.Mobile.Business;

namespace Obviria.Core.Network
{
    /// <summary>
    /// A downloaded body and where it came from.
    /// </summary>
    public class HttpDownloaderResult
    {
        public Stream Stream { get; private set; }

        public DownloadType DownloadType { get; private set; }

        public HttpDownloaderResult(Stream stream, DownloadType downloadType)
        {
            Stream = stream;
            DownloadType = downloadType;
        }
    }
}
