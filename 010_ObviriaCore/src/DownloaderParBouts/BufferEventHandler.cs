/*
 * Event signature delivering a byte buffer with its start and end offsets.
 */
namespace DownloaderParBouts
{
    public delegate void BufferEventHandler(object sender, byte[] buffer, long start, long end);
}
