/*
 * Code-behind for a support contact form. The constructor shows the app version and build from the
 * platform service. Submitting checks email, name, subject and message in that order and stops at
 * the first failure with an alert. Otherwise it posts through the web API and leaves the page on
 * success.
 */
using System.Net.Mail;
using Microsoft.Extensions.DependencyInjection;
using Obviria.Maui.Services;
using MELNERIO.Mobile.Business;

namespace Obviria.Maui.Views;

public partial class ContactSupportContentPage : ContentPage
{
    public ContactSupportContentPage()
    {
        InitializeComponent();

        string versionText = "";
        // If the lookup returns null or either call throws, the exception is swallowed and the
        // label stays empty.
        try
        {
            IPlatformSpecific ps = MauiProgram.ServiceProvider.GetService<IPlatformSpecific>();
            versionText = $"v{ps.GetVersion()} (build: {ps.GetBuild()})";
        }
        catch{}

        VersionLabel.Text = versionText;
    }

    private async void OnSubmitClicked(object sender, EventArgs e)
    {
        // 1. Validation de l'email
        if (!IsValidEmail(emailEntry.Text))
        {
            await DisplayAlert("Formulaire invalide", "Veuillez saisir une adresse email valide.", "OK");
            return;
        }

        // 2. Validation des champs (pas d'espaces vides uniquement)
        if (string.IsNullOrWhiteSpace(nameEntry.Text))
        {
            await DisplayAlert("Formulaire invalide", "Veuillez saisir votre nom ou pseudo.", "OK");
            return;
        }

        if (string.IsNullOrWhiteSpace(titleEntry.Text))
        {
            await DisplayAlert("Formulaire invalide", "Veuillez saisir le sujet de votre message.", "OK");
            return;
        }

        if (string.IsNullOrWhiteSpace(messageEntry.Text))
        {
            await DisplayAlert("Formulaire invalide", "Veuillez renseigner votre message.", "OK");
            return;
        }

        // 3. Envoi du message
        bool success = await MessagePosterViaWebApi.PostToMelnerioSupportAsync(
            nameEntry.Text,
            emailEntry.Text,
            titleEntry.Text,
            messageEntry.Text);

        // 4. Résultat
        if (success)
        {
            await DisplayAlert("Succès", "Votre message a été envoyé avec succès !", "OK");
            // Runs only after the success alert is dismissed.
            await Navigation.PopAsync(); 
        }
        else
        {
            // The page stays open with its fields filled, so the user can resubmit.
            await DisplayAlert("Erreur", "Un problème est survenu lors de l'envoi.", "Réessayer");
        }
    }
    private bool IsValidEmail(string email)
    {
        try
        {
            var addr = new MailAddress(email);
            return addr.Address == email;
        }
        catch
        {
            return false;
        }

    }
}
