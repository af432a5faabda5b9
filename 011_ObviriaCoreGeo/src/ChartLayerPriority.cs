/*
 * Priority ranks for chart layers, from SuperLow (0) to SuperHigh (5).
 */
namespace Obviria.CoreGeo
{
    public enum ChartLayerPriority : int
    {
        SuperLow = 0,
        Low = 1,
        Medium = 2,
        Chart = 3,
        High = 4,
        SuperHigh = 5
    }
   
}
