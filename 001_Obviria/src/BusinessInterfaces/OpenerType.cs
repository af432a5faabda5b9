namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Values are explicit, and None is 2, not 0, so a default OpenerType is MELNERIO.
    /// </summary>
    public enum OpenerType
    {
        MELNERIO = 0,
        Netcdf = 1,
        None = 2,
        GDAL = 3,
    }
}
