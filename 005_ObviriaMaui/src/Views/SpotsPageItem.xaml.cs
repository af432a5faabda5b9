/*
 * Shows one spot row from a SpotAndPageSpots binding. When the binding changes, it shows or
 * collapses the city label and picks the favorite icon. The favorite button flips the spot's
 * favorite state through PageSpots, updates the icon and shows a toast.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using MELNERIO.Mobile.Business;
using MELNERIO.Mobile.Business.Pages;

using Obviria.Maui.Services;

namespace Obviria.Maui.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpotsPageItem : ContentView
    {
        /// <summary>
        /// Set only in OnBindingContextChanged, and null before the first binding.
        /// </summary>
        SurfSpot? _SurfSpot = null;
        PageSpots? _PageSpots = null;

        public SpotsPageItem()
        {
            InitializeComponent();

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is SpotAndPageSpots spotAndPageSpot)
            {
                _PageSpots = spotAndPageSpot.PageSpots;
                _SurfSpot = spotAndPageSpot.SurfSpot;

                // Recycled item views may have been blanked and collapsed by an earlier binding, so
                // the city's text and height are set again here.
                LabelCity.Text = _SurfSpot?.City;
                // A value of -1 restores automatic sizing after an earlier binding set the height
                // to 0.
                LabelCity.HeightRequest = -1;
                if (PageZones.ShouldDisplayCityName(_SurfSpot) == false)
                {
                    // Zero height collapses the label for spots whose city is not shown.
                    LabelCity.Text = " ";
                    LabelCity.HeightRequest = 0;
                }

                bool IsFavorite = _PageSpots.IsFavorite(_SurfSpot);
                FavoriteButton.Source = IsFavorite ? "favo_oni" : "favo_offi";
            }
        }


        public String NameAndFID
        {
            get {
                // Joins the name and FID with one space, as "Name FID".
                return _SurfSpot.Name + " " + _SurfSpot.FID;
            }
        }


        void FavoriteButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Reads the current state from PageSpots, not from the icon, then stores the
                // opposite state.
                bool IsFavorite = _PageSpots.IsFavorite(_SurfSpot);
                IsFavorite = !IsFavorite;

                _PageSpots.SetFavorite(_SurfSpot, IsFavorite);
                FavoriteButton.Source = IsFavorite ? "favo_oni" : "favo_offi";

                Toaster.Show(String.Format(IsFavorite ? MELNERIOStrings.FavoriteAdded : MELNERIOStrings.FavoriteRemoved, _SurfSpot.Name));
            }
            catch
            {

            }
        }


}
