/*
 * Two-valued enum that tells HTTP downloads from cache reads; Http is the zero default.
 */
namespace MELNERIO.Mobile.Business
{
    public enum DownloadType
    {
        Http = 0,
        Cache = 1
    }
}
