using Microsoft.Extensions.DependencyInjection;
using Obviria.Maui.Services;

namespace Obviria.Maui;

/// <summary>
/// The app's window: its page, and the system bars around it.
/// </summary>
public static class MauiTools
{
    /// <summary>
    /// Lets the page draw under the system bars.
    /// </summary>
    public static void ApplyEdgeToEdge()
    {
        PlatformSpecific?.ShowHideStatusBar(false);
    }

    /// <summary>
    /// Brings the system bars back over the page.
    /// </summary>
    public static void ResetSystemBars()
    {
        PlatformSpecific?.ShowHideStatusBar(true);
    }

    /// <summary>
    /// The room the system bars take at the top and bottom of the screen, in device-independent units.
    /// </summary>
    public static Thickness GetUnsafeAreaPadding()
    {
        var platform = PlatformSpecific;
        if (platform == null)
            return new Thickness(0);
        float dpi = platform.GetDPIMultiplicator();
        return new Thickness(0, platform.GetStatusBarPixelHeight() / dpi, 0, platform.GetNavigationBarPixelHeight() / dpi);
    }

    public static void SetMainPage(Page page)
    {
        Application.Current!.Windows[0].Page = page;
    }

    public static Page GetMainPage()
    {
        return Application.Current!.Windows[0].Page!;
    }

    static IPlatformSpecific? PlatformSpecific => MauiProgram.ServiceProvider?.GetService<IPlatformSpecific>();
}
