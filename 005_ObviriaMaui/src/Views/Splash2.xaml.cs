/*
 * Startup page that logs the launch time and resolves the platform service. On appearing, it asks
 * the booter to replace the main page with a navigation page around MainPage, dispatched to the
 * main thread.
 */
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Extensions.DependencyInjection;
using Obviria.Maui.Services;
using MELNERIO.Mobile.Business;

namespace Obviria.Maui.Views;
public partial class Splash2 : ContentPage
{
    readonly IPlatformSpecific _PlatformSpecific;

    public Splash2()
    {
        InitializeComponent();

        // Turns off the iOS safe area so the splash covers the whole screen.
        Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, false);

        MobileLogger.Log("----- launch time : " + DateTime.Now.ToString());

        _PlatformSpecific = MauiProgram.ServiceProvider.GetService<IPlatformSpecific>();

        string strBuilt = _PlatformSpecific.GetBuild();
        if (strBuilt == null)
        {
            strBuilt = "";
        }
        else
        {
            // A build with a dot keeps only its last two characters after a leading dot, so "3.17"
            // becomes ".17".
            if (strBuilt.Contains("."))
            {
                strBuilt = "." + new string(strBuilt.TakeLast(2).ToArray());
            }
        }
    }

    async void OnBooted()
    {
        var n = new NavigationPage(new MainPage { Title = $"Weeeeeeeeeeeeeeeesh!"! });
        MauiTools.SetMainPage(n);
    }


    protected override async void OnAppearing()
    {
        _PlatformSpecific.GetDisplayScaledSize();

        base.OnAppearing();

        bool IsReady = Magma.AreSpotAndZoneLoaded;

        // The main thread dispatcher is passed so that OnBooted's page swap runs on the UI thread.
        Magma.Booter.LaunchActionWhenStarted(OnBooted, MainThread.BeginInvokeOnMainThread);

    }


}
