namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Gives the downloaders of one data source (GFS, Previmer, WW3, ...), as the back-end's IDownloaderProviderFactory makes them; no member is used in this repository.
    /// </summary>
    public interface IDownloaderProvider
    {
    }
}
