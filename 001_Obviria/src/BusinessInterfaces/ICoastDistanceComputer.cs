namespace Obviria.BusinessInterfaces
{
    /// <summary>
    /// Measures distances to the coast inside an area, as the back-end's ISpotTools makes it; no member is used in this repository.
    /// </summary>
    public interface ICoastDistanceComputer
    {
    }
}
