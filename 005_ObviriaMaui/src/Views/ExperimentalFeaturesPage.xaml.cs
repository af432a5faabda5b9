/*
 * Shows the experimental features screen by binding it to a view model built from
 * Magma.ExperimentalFeatures. When a row's switch is toggled, that row's unlock command runs.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using MELNERIO.Mobile.Business;

namespace Obviria.Maui.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExperimentalFeaturesPage : ContentPage
    {
        

        public ExperimentalFeaturesPage()
        {
            InitializeComponent();

            BindingContext = new ExperimentalFeaturesViewModel(Magma.ExperimentalFeatures);
        }

 
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            // The toggled switch's BindingContext is taken as its FeatureDisplayItem row; e.Value
            // is ignored, and an already unlocked row's command does nothing.
            var viewModel = ((sender as Switch).BindingContext as FeatureDisplayItem);
            viewModel.UnlockCommand.Execute(this);
        }
    }
}
