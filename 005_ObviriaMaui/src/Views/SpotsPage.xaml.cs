/*
 * Lists the surf spots of one PageSpots and opens a spot's page when it is tapped. The page binds
 * to itself, and each read of SpotsAndPageSpots pairs every spot with the shared PageSpots for the
 * item views. The constructor subscribes to Magma.FavoritesChanged and Dispose unsubscribes. While
 * the page is hidden, that event rebinds the page. OnAppearing and OnDisappearing track
 * visibility, and OnAppearing also sends a page-view telemetry event tagged with the zone title.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.ApplicationInsights.DataContracts;

using MELNERIO.Mobile.Business;
using MELNERIO.Mobile.Business.Pages;

namespace Obviria.Maui.Views;

    /// <summary>
    /// Lets an item view bound to one element reach both the spot and the PageSpots that owns it.
    /// </summary>
    public class SpotAndPageSpots
    {
        public SurfSpot? SurfSpot { get; set; }

        public PageSpots? PageSpots { get; set; }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpotsPage : ContentPage, IDisposable
    {
        PageSpots? _PageSpots = null;
        /// <summary>
        /// True only between OnAppearing and OnDisappearing.
        /// </summary>
        bool _Shown = false;

        public PageSpots PageSpots { get { return _PageSpots; } }

        public SpotsPage( PageSpots pageSpots )
        {
            _PageSpots = pageSpots;

            // The page is its own binding source, so its properties such as SpotsAndPageSpots feed
            // the layout.
            BindingContext = this;

            InitializeComponent();

            Title = _PageSpots.Title;

            // The handler stays attached until Dispose is called.
            Magma.FavoritesChanged += Magma_FavoritesChanged;
        }

        private void Magma_FavoritesChanged()
        {
            // Clearing and then restoring BindingContext makes every binding re-read, so the list
            // is rebuilt and each item shows the current favorite state.
            if (_Shown == false)
            {
                BindingContext = null;
                BindingContext = this;
            }
        }

        public void Dispose() {
            Magma.FavoritesChanged -= Magma_FavoritesChanged;
        }

        public List<SpotAndPageSpots> SpotsAndPageSpots
        {
            get {
                // Builds a new list on every read: for three spots, it holds three new pairs that
                // all share the same PageSpots.
                List<SpotAndPageSpots> ret = new();
                foreach (SurfSpot surfSpot in PageSpots.SurfSpotList)
                {
                    ret.Add(new SpotAndPageSpots() { PageSpots = _PageSpots, SurfSpot = surfSpot });
                }
                return ret;
            }
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // Clears the previous selection when the page returns.
            DaListView.SelectedItem = null;

            _Shown = true;

            PageViewTelemetry PageTelem = new("Spots");
            PageTelem.Properties["Zone"] = _PageSpots.Title;
            MauiProgram.TelemetryClient.TrackPageView(PageTelem);
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            _Shown = false;
        }

        async void SpotItem_Tapped(object sender, TappedEventArgs e)
        {
            if (sender is View view)
            {
                if (view.BindingContext is SpotAndPageSpots spotAndPageSpot)
                {
                    // Shrinks the item to 98% for 80 ms and restores it over 80 ms, both before
                    // navigating.
                    await view.ScaleTo(0.98, 80, Easing.CubicOut);
                    await view.ScaleTo(1.00, 80, Easing.CubicIn);

                    var controlDrivenPage = MELNERIO.Mobile.Business.PageFactory.CreateFromBusinessObject(spotAndPageSpot.SurfSpot);
                    var page = App.CreatePage(controlDrivenPage);
                    await Navigation.PushAsync(page);
                }
            }
        }
    }
