/*
 * Ranks chart layers in six ascending levels, with extra names that alias existing levels and
 * share their values.
 */
namespace Obviria.CoreGeo;

public enum ChartLayerPriority
{
    SuperLow,
    Low,
    Medium,
    Chart,
    High,
    SuperHigh,
    Background = SuperLow,
    LowChartPriority = Low,
    BlockWave = High,
    MIDLEARTH = High,
    Data = High,
    AfterAll = SuperHigh,
    Debug = SuperHigh,
    VeryOver = SuperHigh
}
