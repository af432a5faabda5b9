namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Fetches one file of a model product for the back-end's downloaders; no member is used in this repository.
    /// </summary>
    public interface IDownloader
    {
    }
}
