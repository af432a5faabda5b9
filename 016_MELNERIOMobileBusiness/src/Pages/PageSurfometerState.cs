namespace MELNERIO.Mobile.Business.Pages
{
    /// <summary>
    /// Loading of a forecast page: from the cache (Loading, Loaded), then from the server
    /// (GettingFromInternet while no data is shown yet, LoadedFromInternet), or the reason the
    /// server could not be read.
    /// </summary>
    public enum PageSurfometerState
    {
        None,
        Loading,
        Loaded,
        GettingFromInternet,
        LoadedFromInternet,
        NoInternetConnection,
        InternetServerIsDown
    }
}
