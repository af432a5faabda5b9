/*
 * Shows one day-detail popup through Mopups and keeps it in a static instance, so at most one is
 * open at a time. Show binds the surf day, forwards the content's Tapped to the static Tapped
 * event, pushes the popup, then fills the content and records a page view. Hide undoes that
 * wiring, removes the popup if it is still stacked and clears the instance. The close button and
 * Back only raise ButtonCloseClicked and do not close the popup themselves.
 */
using Microsoft.ApplicationInsights.DataContracts;
using Mopups.Services;
using ReefExplorer;
using Obviria.Core;
using Obviria.WidgetModels;
using MELNERIO.Mobile.Business;

namespace Obviria.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InfoDayPopup
{
    #region Singleton

    /// <summary>
    /// Set from the start of Show until Hide finishes; while it is set, Show returns at once, so a
    /// second call is ignored.
    /// </summary>
    public static InfoDayPopup _Instance;

    #endregion

    #region Events
    /// <summary>
    /// Static, so subscribers stay attached across every shown popup.
    /// </summary>
    public static event Action Tapped;

    private void ButtonCross_Clicked(object sender, EventArgs e)
    {
        ButtonCloseClicked?.Invoke();
    }

    // The phone's Back takes the close button's path; true keeps Mopups from popping the popup
    // itself.
    protected override bool OnBackButtonPressed()
    {
        ButtonCross_Clicked(this, EventArgs.Empty);
        return true;
    }

    public static event Action ButtonCloseClicked;

    #endregion

    #region Methods

    public static async void Show(WAWDay wawDay, SurfDay surfDay, (SuperDate Sunset, SuperDate Sunrise) sunsetrise, Angle offshoreWindHeading)
    {
        if (_Instance != null)
            return;

        _Instance = new InfoDayPopup();
        _Instance.BindingContext = surfDay;

        _Instance.WawContent.Tapped += WawContent_Tapped;

        await MopupService.Instance.PushAsync(_Instance);

        // Runs only after PushAsync completes, so the content is filled once the popup is on the
        // stack.
        _Instance.WawContent.Populate(wawDay, surfDay, sunsetrise, offshoreWindHeading);

        var pageView = new PageViewTelemetry("InfoDay");
        pageView.Properties["DayNumber"] = surfDay.DayNumber.ToString();
        MauiProgram.TelemetryClient.TrackPageView(pageView);
    }



    public InfoDayPopup()
    {
        InitializeComponent();
    }

    private static void WawContent_Tapped()
    {
        Tapped?.Invoke();
    }

    public static async void Hide()
    {
        try
        {
            // Calling Hide with no popup shown goes to the catch below and is logged.
            if (_Instance == null)
                throw new Exception();

            _Instance.WawContent.OnHiding();
            _Instance.WawContent.Tapped -= WawContent_Tapped;

            bool animate = true;
            // Only this popup is removed, so a connection popup shown over it stays with its
            // instance.
            if (MopupService.Instance.PopupStack.Contains(_Instance))
                await MopupService.Instance.RemovePageAsync(_Instance, animate);
            // An exception before this line leaves the instance set, so later Show calls return
            // early.
            _Instance = null;
        }
        catch (Exception ex)
        {
            MobileLogger.LogError(ex.ToString());
        }
    }
    #endregion
}
