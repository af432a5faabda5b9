namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Fetches one file of a model product for the back-end's downloaders.
    /// </summary>
    public interface IDownloader
    {
    }
}
