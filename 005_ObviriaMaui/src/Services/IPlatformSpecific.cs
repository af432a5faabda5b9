/*
 * Declares the device queries and actions each platform implements: display size and density,
 * version, build, haptics, system bar heights and status bar visibility.
 */
using Obviria.Core;

namespace Obviria.Maui.Services;

public interface IPlatformSpecific
{
    Size2D GetDisplayScaledSize();
    Size2D GetDisplayTrueSize();
    float GetDPIMultiplicator();
    string GetVersion();
    string GetBuild();
    Platform GetPlatform();
    void DoHaptic(int force);
    int GetNavigationBarPixelHeight();
    int GetStatusBarPixelHeight();
    void ShowHideStatusBar(bool show);
}

public enum Platform { Android, iOS, Windows };
