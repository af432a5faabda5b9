namespace Obviria.BusinessObjects
{
    /// <summary>
    /// Monthly swell statistics of one model grid point, as the back-end's ISurfSpotStatDAL stores them.
    /// </summary>
    public class SwellStats
    {
    }
}
