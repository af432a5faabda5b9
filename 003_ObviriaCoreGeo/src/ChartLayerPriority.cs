namespace Obviria.CoreGeo;

/// <summary>
/// Layer priority, listed from lowest to highest.
/// </summary>
public enum ChartLayerPriority
{
    SuperLow,
    Low,
    Medium,
    Chart,
    High,
    SuperHigh
}
