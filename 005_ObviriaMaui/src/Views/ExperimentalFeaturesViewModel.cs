/*
 * Lists experimental features and unlocks them by code. The view model creates one
 * FeatureDisplayItem per feature name, recording whether that feature is already held. Each item's
 * command asks the user for a code and hands it back to the view model's UnlockFeature.
 * UnlockFeature asks ExperimentalFeatures to unlock the feature, then either marks the item
 * unlocked or shows an error alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Obviria.Core;

namespace Obviria.Maui.Views
{
    public class FeatureDisplayItem
    {
        public string FeatureName { get; set; }
        public bool IsUnlocked { get; set; }
        public ICommand UnlockCommand { get; set; }

        public FeatureDisplayItem(string featureName, bool isUnlocked, Action<string, FeatureDisplayItem> unlockAction)
        {
            FeatureName = featureName;
            IsUnlocked = isUnlocked;
            // The prompt appears only while IsUnlocked is false; a cancelled prompt (null) or a
            // blank code returns without calling unlockAction.
            UnlockCommand = new Command(async () =>
            {
                if (!IsUnlocked)
                {
                    string code = await Obviria.Maui.MauiTools.GetMainPage().DisplayPromptAsync("Déblocage", $"Entrez le code pour débloquer {FeatureName}:", "OK", "Annuler");
                    if (!string.IsNullOrWhiteSpace(code))
                    {
                        unlockAction(code, this);
                    }
                }
            });
        }
    }

    public class ExperimentalFeaturesViewModel
    {
        public ObservableCollection<FeatureDisplayItem> Features { get; set; }

        private ExperimentalFeatures _experimentalFeatures;
        public ExperimentalFeaturesViewModel(ExperimentalFeatures experimentalFeatures)
        {
            _experimentalFeatures = experimentalFeatures;
            Features = new ObservableCollection<FeatureDisplayItem>();

            foreach (var featureName in experimentalFeatures.GetFeatureNames())
            {
                // UnlockFeature is passed as the callback, so every item reports entered codes
                // back to this view model and its _experimentalFeatures.
                Features.Add(new FeatureDisplayItem(featureName, experimentalFeatures.HasFeature(featureName), UnlockFeature));
            }
        }
        private async void UnlockFeature(string code, FeatureDisplayItem feature)
        {
            if (_experimentalFeatures.UnlockFeature(feature.FeatureName, code))
            {
                // Once this is set, later runs of the item's command skip the prompt.
                feature.IsUnlocked = true;
            }
            else
            {
                await Obviria.Maui.MauiTools.GetMainPage().DisplayAlert("Erreur", "Code incorrect ou expiré. Veuillez réessayer.", "OK");
            }
        }
        

    }
}
