// Stand-in for the phone platform: the sizes of MAUI's named font sizes (FontSize="Large" etc.),
// which each platform supplies; these are Android's, in device-independent units.
using Microsoft.Maui.Controls.Internals;

namespace MauiHost;

#pragma warning disable CS0612, CS0618
public class HostFontNamedSizeService : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
    {
        switch (size)
        {
            case NamedSize.Micro: return 10;
            case NamedSize.Small: return 14;
            case NamedSize.Medium: return 17;
            case NamedSize.Large: return 22;
            case NamedSize.Body: return 16;
            case NamedSize.Header: return 14;
            case NamedSize.Title: return 24;
            case NamedSize.Subtitle: return 16;
            case NamedSize.Caption: return 12;
            default: return 14;
        }
    }
}
#pragma warning restore CS0612, CS0618
