/*
 * Runs the launch splash page: it lays out and animates the logo, photo, spinner and version
 * labels while the booter starts, then moves on. Once the booter reports it has started, OnBooted
 * keeps the splash up for at least two seconds and while a troubleshooting sheet is open. It then
 * opens onboarding or hands off to App.LaunchBooterPages. A third tap on the version or build
 * label opens that sheet, which can queue a debug-mode toggle for the end of boot or email the
 * logs. Booter connection events fade a no-connection popup in and out.
 */
using Obviria.Charting;
using MELNERIO.Mobile.Business;
using System.Diagnostics;
using Obviria.Maui.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using Microsoft.Extensions.DependencyInjection;

namespace Obviria.Maui.Views;

public partial class Splash : ContentPage
{
    /// <summary>
    /// Started in OnAppearing and polled by OnBooted so the splash stays visible for at least two
    /// seconds.
    /// </summary>
    Stopwatch _SplashDisplayedDuration = new();
    int _LabelVersionTapCount = 0;
    readonly IPlatformSpecific _PlatformSpecific;
    /// <summary>
    /// Set from the troubleshooting sheet; OnBooted flips IsDebugLaunch and saves preferences only
    /// when this is true.
    /// </summary>
    bool _SwitchToDebugModeAtEndBoot = false;
    bool _IsAndroid;

    public Splash()
    {
        // Set to true here, so the Android branches below, in StartAnimations and in OnBooted are
        // the ones taken.
        _IsAndroid = true;
        MauiTools.ApplyEdgeToEdge();
        InitializeComponent();
        On<iOS>().SetUseSafeArea(false);

        MobileLogger.Log("----- launch time : " + DateTime.Now.ToString());
        _PlatformSpecific = MauiProgram.ServiceProvider.GetService<IPlatformSpecific>();

        LabelVersion.Text = "v " + _PlatformSpecific.GetVersion();

        LabelVersion.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => LabelVersion_Tapped())
        });
        // A null build becomes empty; a build containing a dot keeps only its last two characters
        // after a dot, e.g. "1.2.345" becomes ".45".
        var build = _PlatformSpecific.GetBuild() ?? "";
        if (build.Contains(".")) build = "." + new string(build.TakeLast(2).ToArray());
        LabelBuild.Text = build;
        LabelBuild.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() => LabelVersion_Tapped())
        });

        if(_IsAndroid)
        {
            Photo.Opacity = 0;
            LogoAndroid.IsVisible = true;
        }
        else
        {
            Photo.Opacity = 1;
            LogoIOS.IsVisible = true;
        }

        // Preferences may not be loaded yet, in which case the debug look is applied when the
        // booter raises PreferencesLoaded.
        if (Magma.Preferences != null)
        {
            SetDebugLookIfNecessary();
        }
        else
        {
            Magma.Booter.PreferencesLoaded += SetDebugLookIfNecessary;
        }
    }

    bool _SizeAlreadyAllocated = false;
    
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // Size can be allocated many times; the flag starts the entrance animations only on the
        // first allocation.
        if (!_SizeAlreadyAllocated)
        {
            StartAnimations();
        }
        _SizeAlreadyAllocated = true;
    }

    void BuildLayout(double w, double h)
    {
        // Proportions of an 834x1112 reference layout; at exactly that size the margins are 117,
        // 98, 117 and 813, leaving a 201-high band for the logo.
        LogoIOS.Margin = new(w * 117 / 834, h * 98 / 1112, w * 117 / 834, h - (h * 201 / 1112 + h * 98 / 1112));
        // Logo width is 225/353 of the screen width, centered by equal side margins; at w=353 it
        // is 225 wide with 64 on each side.
        LogoAndroid.WidthRequest = 225*w/353;
        LogoAndroid.Margin = new((w - LogoAndroid.WidthRequest) / 2, 0);
        var safeArea = MauiTools.GetUnsafeAreaPadding();
        // The bottom safe-area inset is added to the margin already set, so each BuildLayout call
        // adds it again.
        LabelBuildAndVersion.Margin = new(LabelBuildAndVersion.Margin.Left, LabelBuildAndVersion.Margin.Top, LabelBuildAndVersion.Margin.Right, LabelBuildAndVersion.Margin.Bottom + safeArea.Bottom);
        Spinner.Margin = new(Spinner.Margin.Left, Spinner.Margin.Top, Spinner.Margin.Right, Spinner.Margin.Bottom + safeArea.Bottom);
        LabelChargement.Margin = new(LabelChargement.Margin.Left, LabelChargement.Margin.Top, LabelChargement.Margin.Right, LabelChargement.Margin.Bottom + safeArea.Bottom);
    }


    void SetDebugLookIfNecessary()
    {
        if(Magma.Preferences.IsDebugLaunch)
        {
            // Queued on the main thread because it changes UI elements and can be reached from the
            // PreferencesLoaded event.
            MainThread.BeginInvokeOnMainThread(() => SetDebugLook(true));
        }
    }

    void SetDebugLook(bool debug)
    {
        Photo.Opacity = debug ? 0.3 : 1;
        LabelChargement.Text = debug ? "DEBUG!" : "BACK TO USER MODE!";
        MotherAbosluteLayout.BackgroundColor = debug ? Colors.DarkRed : Colors.White;
    }


    private async void OnBooted()
    {
        var safeArea = MauiTools.GetUnsafeAreaPadding();

        // Polls every 100 ms until two seconds have passed, then keeps waiting while the
        // troubleshooting sheet is open so its choice can still be applied.
        int splashDuration = 2000;
        while (_SplashDisplayedDuration.ElapsedMilliseconds < splashDuration) await Task.Delay(100);

        while (_WaitingForDebugActionSheet) await Task.Delay(100);

        if(_SwitchToDebugModeAtEndBoot)
        {
            Magma.Preferences.IsDebugLaunch = !Magma.Preferences.IsDebugLaunch;
            PreferencesDAL.WritePreferences(Magma.Preferences);
        }

        var launchNumber = (_IsAndroid ? Magma.Preferences.LaunchNumberV3Android2 : Magma.Preferences.LaunchNumberV3);
        int appVersion = 0;
        List<string> imagesNames = null;
        // appVersion is always 0, so onboarding shows on a launch number of 1 or less, on a debug
        // launch, or after a requested toggle. Launch 5 without debug goes to the booter pages.
        if (appVersion != 0 || launchNumber <= 1 || Magma.Preferences.IsDebugLaunch || _SwitchToDebugModeAtEndBoot)
        { 
            imagesNames = new() { "screenshot1.png", "screenshot2.png", "screenshot4.png", "screenshot5.png", "screenshot6.png" };
        }
        if (imagesNames != null)
        {
            MauiTools.SetMainPage(new OnboardingPage(imagesNames));
            Magma.Preferences.Onboarding_DarkPeriodPageShown2 = true;
            PreferencesDAL.WritePreferences(Magma.Preferences);
        }
        else
        {
            App.LaunchBooterPages(this);
        }
    }

    protected async override void OnAppearing()
    {
        MauiTools.ApplyEdgeToEdge();
        var displayScaled = _PlatformSpecific.GetDisplayScaledSize();

        base.OnAppearing();

        BuildLayout(displayScaled.Width, displayScaled.Height);

        var areLoaded = Magma.AreSpotAndZoneLoaded;

        Magma.Booter.DisplayNoConnectionRequested += async () => await ShowHideNoConnection(true);
        Magma.Booter.HideNoConnectionRequested += async () => await ShowHideNoConnection(false);

        // OnBooted is handed to the booter with a dispatcher that runs it on the main thread, and
        // only then is the two-second timer started.
        Magma.Booter.LaunchActionWhenStarted(OnBooted, MainThread.BeginInvokeOnMainThread);
        _SplashDisplayedDuration.Start();
    }

    async void StartAnimations()
    {
        uint duration = 1000;
        if (_IsAndroid)
        {
            await Task.Delay(100);
            // The animations are not awaited, so they all run at the same time over one second.
            _ = LogoAndroid.TranslateTo(0, -50, duration, Easing.CubicInOut);
            _ = Photo.FadeTo(1, duration);
            _ = Photo.ScaleTo(1.2, duration);
            _ = LabelChargement.TranslateTo(0, -40, duration);
            _ = LabelBuildAndVersion.TranslateTo(0, -40, duration);
            _ = Spinner.TranslateTo(0, -40, duration);
        }
        else
        {
            _ = LogoIOS.ScaleTo(0.95, duration);
            _ = LogoIOS.TranslateTo(0, -10, duration);
            _ = Photo.ScaleTo(1.05, duration);
            // On iOS the labels and spinner start 40 units lower and slide up into place.
            LabelBuildAndVersion.TranslationY = 40;
            _ = LabelBuildAndVersion.TranslateTo(0, 0, duration);
            Spinner.TranslationY = 40;
            _ = Spinner.TranslateTo(0, 0, duration);
            LabelChargement.TranslationY = 40;
            _ = LabelChargement.TranslateTo(0, 0, duration);
        }
        _ = LabelVersion.FadeTo(0.9, duration);
        _ = LabelChargement.FadeTo(0.9, duration);
        _ = Spinner.FadeTo(0.9, duration);
    }

    bool _WaitingForDebugActionSheet = false;
    private async void LabelVersion_Tapped()
    {
        _LabelVersionTapCount++;
        // Only the third tap opens the sheet; later taps increase the count without reopening it.
        if (_LabelVersionTapCount == 3)
        {
            // Set before the waits so OnBooted cannot leave the splash during the three-second
            // delay or while the sheet is shown.
            _WaitingForDebugActionSheet = true;
            while (Magma.Preferences == null) await Task.Delay(100);
            await Task.Delay(3000);
            var debugAction = Magma.Preferences.IsDebugLaunch ? "Sortir du mode Debug" : "Passer en mode Debug";
            var action = await DisplayActionSheet("Troubleshooting", "Annuler", null, debugAction, "Envoyer un mail contenant les logs");
            if (action == debugAction)
            {
                _SwitchToDebugModeAtEndBoot = true;
                // Previews the look of the toggled mode; the preference itself is only changed in
                // OnBooted.
                SetDebugLook(!Magma.Preferences.IsDebugLaunch);
            }
            else if(action == "Envoyer un mail contenant les logs")
            {
                Splash.SendLogByEmail();
            }
            _WaitingForDebugActionSheet = false;
        }
    }

    public static void SendLogByEmail()
    {
        // The log sender is started on the main thread and not awaited by the caller.
        _ = Task.Run(() => MainThread.BeginInvokeOnMainThread(async () => await LogSender.SendLogByEmail()));
    }



    async Task ShowHideNoConnection(bool show)
    {
        // Hiding fades out over two seconds and waits two more before hiding. Showing starts
        // invisible and fades in. The IsVisible checks ignore repeated requests.
        if (!show && popupLoginView.IsVisible)
        {
            await popupLoginView.FadeTo(0, 2000);
            await Task.Delay(2000);
            popupLoginView.IsVisible = false;
        }
        if (show && !popupLoginView.IsVisible)
        {
            popupLoginView.Opacity = 0;
            popupLoginView.IsVisible = true;
            await popupLoginView.FadeTo(1, 2000);
            await Task.Delay(2000);
        }
    }
}
