namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Gives the downloaders of one data source (GFS, Previmer, WW3, ...), as the back-end's IDownloaderProviderFactory makes them.
    /// </summary>
    public interface IDownloaderProvider
    {
    }
}
