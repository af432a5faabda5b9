/*
 * Gives six Pimap layers explicit, non-contiguous integer values, so each member's number does not
 * depend on its position.
 */
namespace Obviria.BusinessObjects
{
    public enum PimapLayer
    {
        IntertidalArea = 78,
        ProdArea = 210,
        ShorelineConstruction = 139,
        DataSourceBounds = 217,
        LandArea = 81,
        DepthArea = 44,
    }
}
