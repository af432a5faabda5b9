/*
 * Names the two tide event kinds. HighTide is 0 and therefore the default value.
 */
namespace Obviria.BusinessObjects.Tides
{
    public enum TideEventType
    {
        HighTide,
        LowTide,
    };
}
