/*
 * Orders canvas scales as integers from most local (0) to most global (4).
 */
namespace Obviria.CoreGeo;

public enum GeoCanvasScale : int
{
    SuperLocal = 0,
    Local = 1,
    Intermediate = 2,
    Global = 3,
    SuperGlobal = 4
}
