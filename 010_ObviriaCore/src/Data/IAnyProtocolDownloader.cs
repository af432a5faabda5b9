/*
 * Declares a downloader contract that fetches whole files, byte ranges, content lengths and dated
 * file listings from a server URI.
 */
using System;
using System.Collections.Generic;

namespace Obviria.Core.Data
{
    public interface IAnyProtocolDownloader
    {
        byte[] DownloadFullFile(Uri serverUri);
        byte[] DownloadPartialFile(Uri serverUri, int start, int length);
        long GetContentLength(Uri serverUri);
        //get files date
        List<FileNameAndDate> ListFiles(Uri uri);

    }
}
