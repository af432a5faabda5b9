// Stand-in for the phone platform: the app's facts that MAUI's AppInfo asks the platform for (name,
// version and build as HostPlatformSpecific gives them; light theme, left to right).
using Microsoft.Maui.ApplicationModel;
using Obviria.Maui;

namespace MauiHost;

public class HostAppInfo : IAppInfo
{
    #region Fields

    private readonly HostPlatformSpecific _PlatformSpecific;

    #endregion

    #region Life cycle

    public HostAppInfo(HostPlatformSpecific platformSpecific)
    {
        _PlatformSpecific = platformSpecific;
    }

    #endregion

    #region IAppInfo

    public string PackageName => typeof(MauiProgram).Assembly.GetName().Name;
    public string Name => PackageName;
    public string VersionString => _PlatformSpecific.GetVersion();
    public Version Version => Version.Parse(VersionString);
    public string BuildString => _PlatformSpecific.GetBuild();
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public void ShowSettingsUI()
    {
    }

    #endregion
}
