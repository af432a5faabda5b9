/*
 * Binds the page's controls to the shared preferences object and saves it when the page leaves
 * view, and offers buttons to throw an exception, email the logs or open the experimental features
 * page.
 */
using MELNERIO.Mobile.Business;

namespace Obviria.Maui.Views;

/// <summary>
/// Debug layer page, showing preference switches and debug actions
/// </summary>
public partial class DebugLayerPage : ContentPage
{
	public DebugLayerPage()
	{
		InitializeComponent();
        // Bindings edit Magma.Preferences directly, so changes stay in memory until OnDisappearing
        // writes them.
        BindingContext = Magma.Preferences;
    }

	protected override void OnDisappearing()
	{
		PreferencesDAL.WritePreferences(Magma.Preferences);
		base.OnDisappearing();
	}

    /// <summary>
    /// To test sentry crax lisner
    /// </summary>
    private void ForceCrash()
    {
        // Nothing here catches this, so it escapes the click handler uncaught.
        throw new Exception("Forced exception 2000");
    }

    private void Button_Clicked_NomPlusComplique(object sender, EventArgs e)
    {
        this.ForceCrash();
    }

    private async void SendLog_Button_Clicked(object sender, EventArgs e)
    {
        await LogSender.SendLogByEmail();
    }

    private async void ExperimentalFeatures_Button_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ExperimentalFeaturesPage());
    }
}
