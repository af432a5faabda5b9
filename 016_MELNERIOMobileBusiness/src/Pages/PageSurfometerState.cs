namespace MELNERIO.Mobile.Business.Pages
{
    /// <summary>
    /// The local and online phases each have their own failure state.
    /// </summary>
    public enum PageSurfometerState
    {
        NotStarted,
        StartingLocal,
        StartedLocal,
        StartedLocalFailed,
        StartingOnline,
        Started,
        StartedOnlineFailed
    }
}
