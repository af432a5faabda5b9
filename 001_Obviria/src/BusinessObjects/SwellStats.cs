namespace Obviria.BusinessObjects
{
    /// <summary>
    /// Monthly swell statistics of one model grid point, as the back-end's ISurfSpotStatDAL stores them; no member is read in this repository.
    /// </summary>
    public class SwellStats
    {
    }
}
