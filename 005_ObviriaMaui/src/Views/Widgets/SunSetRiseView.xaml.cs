using Obviria.Core.Data;
using System.Diagnostics.CodeAnalysis;
using Logger = Obviria.Core.Data.Logger;
using MELNERIO.Mobile.Business;
using MELNERIO.Mobile.Business.Pages;

namespace Obviria.Maui.Views.Widgets;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SunSetRiseView : ContentView, IStartable
{
    /// <summary>
    /// Null until SuperStart runs; the Started handler checks for null before using it.
    /// </summary>
    private PageSunSetRise? _Page;

    public SunSetRiseView()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }

    }

    /// <summary>
    /// Returns the result of the page's own Start, or false if any step throws.
    /// </summary>
    public async Task<bool> SuperStart()
    {
        try
        {
            var spot = Magma.CurrentSpot;
            _Page = new(spot);
            // The handler is attached before Start, so a Started raised inside Start still fills
            // the labels.
            _Page.Started += _Page_Started;
            return _Page.Start(false);
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
            return false;
        }

    }

    /// <summary>
    /// Started may come from a background thread, so every UI change is marshalled to the main
    /// thread.
    /// </summary>
    private void _Page_Started()
    {
        // Fill widget:
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                // Any missing piece leaves the dashes and the spinner showing.
                if (_Page == null) { return; }
                if (_Page.ViewModel == null) { return; }
                if (SunRise == null) { return; }
                if (SunSet == null) { return; }
                if (Activity == null) { return; }
                // Fill widget
                SunRise.Text = _Page.ViewModel.SunriseText;
                SunSet.Text = _Page.ViewModel.SunsetText;
                // The spinner is hidden only after both times are set.
                Activity.IsVisible = false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        });

    }
}
