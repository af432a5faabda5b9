namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Measures distances to the coast inside an area, as the back-end's ISpotTools makes it.
    /// </summary>
    public interface ICoastDistanceComputer
    {
    }
}
