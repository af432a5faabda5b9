// Stand-in for the phone platform: the device facts of IPlatformSpecific for this machine, a screen
// of the host's settings (pixels and density), an Android-like status and navigation bar, no
// vibrator (haptics do nothing), version and build from the app's assembly.
using Obviria.Core;
using Obviria.Maui;
using Obviria.Maui.Services;
using Platform = Obviria.Maui.Services.Platform;

namespace MauiHost;

public class HostPlatformSpecific : IPlatformSpecific
{
    #region Fields

    private readonly PhoneSettings _Settings;

    #endregion

    #region Properties

    public bool IsStatusBarShown { get; private set; } = true;

    #endregion

    #region Life cycle

    public HostPlatformSpecific(PhoneSettings settings)
    {
        _Settings = settings;
    }

    #endregion

    #region IPlatformSpecific

    public Size2D GetDisplayScaledSize()
    {
        return new Size2D((int)(_Settings.Width / _Settings.Dpi), (int)(_Settings.Height / _Settings.Dpi));
    }

    public Size2D GetDisplayTrueSize()
    {
        return new Size2D(_Settings.Width, _Settings.Height);
    }

    public float GetDPIMultiplicator()
    {
        return _Settings.Dpi;
    }

    public string GetVersion()
    {
        var version = typeof(MauiProgram).Assembly.GetName().Version;
        return version.ToString(3);
    }

    public string GetBuild()
    {
        // A build number, as Android's version code.
        return typeof(MauiProgram).Assembly.GetName().Version.Revision.ToString();
    }

    public Platform GetPlatform()
    {
        // The app is built as its Android version (MauiProgram sets Plateform.Android).
        return Platform.Android;
    }

    public void DoHaptic(int force)
    {
    }

    public int GetNavigationBarPixelHeight()
    {
        return (int)(48 * _Settings.Dpi);
    }

    public int GetStatusBarPixelHeight()
    {
        return (int)(24 * _Settings.Dpi);
    }

    public void ShowHideStatusBar(bool show)
    {
        IsStatusBarShown = show;
    }

    #endregion
}
