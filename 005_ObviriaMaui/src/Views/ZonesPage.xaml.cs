/*
 * Shows the zone groups of a PageZones object and, when an item is tapped, opens the page for that
 * item. The constructor stores the PageZones, binds the page to itself, and subscribes to the
 * page's Changed event and to favorites changes. Both handlers reset BindingContext so the
 * bindings read Groups again. Loaded runs an entry fade and scale on the list, OnDisappearing puts
 * back a white background and a smaller scale, and taps choose the next page by the item's runtime
 * type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Obviria.Core;
using MELNERIO.Mobile.Business;
using MELNERIO.Mobile.Business.Pages;

namespace Obviria.Maui.Views;


[PreserveAttribute(AllMembers = true)]
public partial class ZonesPage : ContentPage
{
    private PageZones _PageZones;

    /// <summary>
    /// Multiplies every Loaded animation length; with 2, the color fade lasts 500 × 2 = 1000 ms and
    /// the scale lasts 300 × 2 = 600 ms.
    /// </summary>
    public static uint ANIMATIN_DURATION_COEF = 2;

    public SurfZoneList Zones { get { return Magma.SurfZoneList; } }

    public List<ZoneGroupModel> Groups { get { return _PageZones.Groups; } }

    public ZonesPage(PageZones pageZones)
	{
        _PageZones = pageZones;
        // Set before InitializeComponent, so bindings created there resolve against this page from
        // the start.
        BindingContext = this;
        InitializeComponent();

        Title = _PageZones.Title;

        _PageZones.Changed += PageChanged;

        Magma.FavoritesChanged += Magma_FavoritesChanged;

        this.Loaded += ZonesPage_Loaded;
    }

    public static int ItemShownCount = 0;

    private void ZonesPage_Loaded(object? sender, EventArgs e)
    {
        ItemShownCount = 0;

        var finalColor = Color.FromArgb("#F2F2F7"); // F2F2F7

        DaListView.BackgroundColor = Color.FromArgb("#FFFFFF");

        // Fades from white to the light grey, writing each step back through the callback.
        DaListView.BackgroundColorTo(finalColor,
            c => DaListView.BackgroundColor = c,
            length: 500u * ANIMATIN_DURATION_COEF);

        DaListView.Scale = 0.95;
        DaListView.ScaleTo(1.0, 300u * ANIMATIN_DURATION_COEF, Easing.CubicOut);
    }

    public ZonesPage() : this(new PageZones())
    {
    }

    private void Magma_FavoritesChanged()
    {
        // Assigning null and then the old value makes every binding evaluate again, which
        // assigning the same object alone would not trigger.
        object? b = BindingContext;
        BindingContext = null;
        BindingContext = b;
    }

    void PageChanged()
	{
        BindingContext = null;
        BindingContext = this;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        MauiTools.ResetSystemBars();

        // Clears the previous selection so returning to the page shows no highlighted row.
        DaListView.SelectedItem = null;

        if (Magma.Preferences.IsDebugLaunch)
        {
            DebugMenuButton.IsVisible = true;
        }

        MauiProgram.TelemetryClient.TrackPageView("Zones");
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        DaListView.BackgroundColor = Color.FromArgb("#FFFFFF");
        DaListView.Scale = 0.98;
    }

    private async void DebugMenuButton_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new DebugLayerPage());
    }

    private async void SubList_ItemTapped(object? sender, EventArgs e)
    {
        if (sender is View v && v.BindingContext is ZoneViewModel vm)
        {
            // Gives press feedback by shrinking to 98% and back, 160 ms in total, before
            // navigating.
            await v.ScaleTo(0.98, 80u, Easing.CubicOut);
            await v.ScaleTo(1.0, 80u, Easing.CubicIn);

            PageZoneItemBase item = vm.PageZoneItem;

            if (item is PageItemCustom custom)
            {
                // Resolves PageClass as a type name and builds it with its parameterless
                // constructor; the title is always "Map".
                Microsoft.Maui.Controls.Page page = (Microsoft.Maui.Controls.Page)Activator.CreateInstance(Type.GetType(custom.PageClass));
                page.Title = "Map";
                await Navigation.PushAsync(page);
                return;
            }

            if (item is PageZoneItemZone zoneItem)
            {
                SurfZone? zone = zoneItem.SurfZone;

                // An item with no zone does nothing, but still returns so the spot check below is
                // skipped.
                if (zone != null)
                {
                    MELNERIO.Mobile.Business.Pages.Page? spotsPage = PageFactory.CreateFromBusinessObject(zone);
                    await Navigation.PushAsync(new SpotsPage(spotsPage as PageSpots));
                } 
                
                return;
            }

            if (item is PageZoneItemSpot spotItem)
            {
                SurfSpot? spot = spotItem.SurfSpot;

                if (spot != null)
                {
                    ContentPage spotPage = App.CreatePage(PageFactory.CreateFromBusinessObject(spot));
                    await Navigation.PushAsync(spotPage);
                }

                return;
            }
        }
    }
}
