/*
 * Holds one shared, settable scale factor that starts at 1.
 */
namespace Obviria.CoreGeo.DNS;

public static class GlobalScale
{
    public static float Scale { get; set; }

    static GlobalScale()
    {
        Scale = 1;
    }
}
