/*
 * Event signature for a finished download, with the elapsed time, an int nbOctets and an error
 * flag.
 */
using System;

namespace DownloaderParBouts
{
    public delegate void DownloadFinishedEventHandler(object sender, TimeSpan timeSpent, int nbOctets, bool error);
}
