/*
 * Carries one body stream, from a download or a cache read, to its caller.
 */
using System.IO;

namespace Obviria.Core.Network
{
    /// <summary>
    /// A downloaded body.
    /// </summary>
    public class HttpDownloaderResult
    {
        public Stream Stream { get; private set; }

        public HttpDownloaderResult(Stream stream)
        {
            Stream = stream;
        }
    }
}
