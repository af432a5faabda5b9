using Mopups.Pages;
using Mopups.Services;
using MELNERIO.Mobile.Business;

namespace Obviria.Maui.Views.Controls;

public partial class NoConnectionMopup : PopupPage
{
    /// <summary>
    /// Picks which pair of messages the popup shows; HidePopup has no text and makes Show return without showing.
    /// </summary>
    public enum ErrorCase
    {
        TentativeDeConnection,
        ServeurInjoignable,
        PasDeRéseau,
        HidePopup
    }

    public enum ReturnValue
    {
        Retry,
        GiveUp
    }

    /// <summary>
    /// Non-null while the popup is shown; Show checks it so only one popup is pushed at a time.
    /// </summary>
    public static NoConnectionMopup? Instance;
    public static event Action? RetryButtonClicked;
    public static event Action? LaterButtonClicked;

    public NoConnectionMopup()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Returns without effect if a popup is already shown, even when the new error case differs, so
    /// the old text stays.
    /// </summary>
    public static async void Show(ErrorCase errorCase)
    {
        // singleton
        if (Instance != null)
            return;

        // show
        Instance = new NoConnectionMopup();

        switch (errorCase)
        {
            case ErrorCase.TentativeDeConnection:
                Instance.LabelA.Text = $"Tentative de connection au serveur...";
                Instance.LabelB.Text = $"Veuillez Patienter.";
                break;
            case ErrorCase.ServeurInjoignable:
                Instance.LabelA.Text = $"Le serveur Obviria est momentanément indisponible.";
                Instance.LabelB.Text = $"Nous travaillons à résoudre le problème.";
                break;
            case ErrorCase.PasDeRéseau:
                Instance.LabelA.Text = $"Impossible de récupérer les données météo.";
                Instance.LabelB.Text =  $"Vérifiez votre connexion internet et réessayez";
                break;
            default:
                // HidePopup and unknown values land here after Instance is already set, so it is
                // cleared before returning.
                Instance = null;
                return;
        }

        await MopupService.Instance.PushAsync(Instance);
    }

    /// <summary>
    /// Detaches the button handlers first, then removes only this popup from the Mopups stack.
    /// </summary>
    public static async void Hide()
    {
        try
        {
            // remove connections
            if (Instance!=null)
            { 
                Instance.RetryButton.Clicked -= OnRetryButton_Clicked;
                Instance.LaterButton.Clicked -= OnLaterButton_Clicked;
            }

            if (Instance != null && MopupService.Instance.PopupStack.Contains(Instance))
                await MopupService.Instance.RemovePageAsync(Instance);
            // Cleared only after the pop succeeds; if RemovePageAsync throws, Instance stays set and
            // Show keeps returning early.
            Instance = null;
        }
        catch(Exception ex)
        {
            MobileLogger.LogError(ex.ToString());
        }
    }

    static void OnRetryButton_Clicked(object? sender, EventArgs e)
    {
        // Hide is not awaited, so subscribers run while the popup may still be on screen.
        Hide();
        RetryButtonClicked?.Invoke();
    }

    static void OnLaterButton_Clicked(object? sender, EventArgs e)
    {
        Hide();
        LaterButtonClicked?.Invoke();
    }
}
