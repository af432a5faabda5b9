using MELNERIO.Mobile.Business;
using MELNERIO.Mobile.Business.Pages;
using Obviria.Maui.Views;

namespace Obviria.Maui;

/// <summary>
/// The app: the splash first, then the pages of the booted data.
/// </summary>
public partial class App : Application
{
    public App()
    {
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        return new Window(new Splash());
    }

    /// <summary>
    /// Called by the splash or the onboarding when they are done: the zones page becomes the root,
    /// and the spot opened last comes back on top of it.
    /// </summary>
    public static void LaunchBooterPages(Microsoft.Maui.Controls.Page from)
    {
        var navigationPage = new NavigationPage(new ZonesPage());
        MauiTools.SetMainPage(navigationPage);

        var preferences = Magma.Preferences;
        var startupSpot = preferences.IsStartupSurfSpotDefined ? Magma.SurfSpotList?.Get(preferences.StartupSurfSpotFID_v22) : null;
        if (startupSpot != null)
            navigationPage.PushAsync(CreatePage(PageFactory.CreateFromBusinessObject(startupSpot)), false);
    }

    /// <summary>
    /// The view of a business page.
    /// </summary>
    public static ContentPage CreatePage(MELNERIO.Mobile.Business.Pages.Page page)
    {
        switch (page)
        {
            case PageSurfometerWaw surfometer:
                return new SurfometerPage3(surfometer);
            case PageSpots spots:
                return new SpotsPage(spots);
            default:
                throw new ArgumentException("No view for " + page?.GetType().Name);
        }
    }
}
