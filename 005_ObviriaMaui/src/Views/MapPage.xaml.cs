/*
 * Hosts a map chart drawn on a Skia GL canvas, with an OpenStreetMap chart layer, an animation
 * layer and a surf-spot layer, plus a search panel for spots. Pinch and pan handlers do not change
 * the chart directly. They add actions to a shared list under a lock, and the paint handler runs
 * and clears that list at the start of every frame before it sizes and paints the chart. A tap on
 * one spot zooms to it, animates a marker and opens its forecast page a second later. The map
 * centre and level are saved to preferences before each forecast page is opened and restored in
 * the constructor.
 */
using Obviria.Core.Data;
using Obviria.Charting;
using Obviria.Charting.DNS;
using Obviria.Core;
using Obviria.CoreGeo;
using Obviria.CoreGeo.DNS;
using Obviria.Maui.Services;
using MELNERIO.Mobile.Business;
using MR.Gestures;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Button = Microsoft.Maui.Controls.Button;

namespace Obviria.Maui.Views;

public partial class MapPage : Microsoft.Maui.Controls.ContentPage
{
    /// <summary>
    /// Binding context of the search results panel; it receives the lowercased search text and is
    /// told to refresh after a favourite is toggled.
    /// </summary>
    private MapPageSpotListVM _SpotListVM;

    private Obviria.Core.FpsStuff _FPSStuff = new Obviria.Core.FpsStuff();
    private Obviria.Charting.ChartViewControlDNS chart;
    private MapPageLayer _MapPageLayer = new MapPageLayer();
    private Obviria.Core.Point2DF _PinchOrigin;
    private Obviria.Core.Point2DF _PreviousPanState;
    /// <summary>
    /// Chart operations queued by gesture handlers and drained by the paint handler; every access
    /// locks on the list itself.
    /// </summary>
    private List<Action> _ToExecuteOnNextFrame = new List<Action>();
    private Obviria.Core.Point2DF _LastPanPoint = Point2DF.Empty;
    private bool _IsPanningMr;
    /// <summary>
    /// Converts gesture coordinates to canvas pixels: with a multiplier of 2, a tap at (100,50)
    /// becomes (200,100).
    /// </summary>
    private float _DpiMultiplicator;
    /// <summary>
    /// Set by a tap on an overlay panel so that the map tap handler skips the same touch; this
    /// relies on the panel handler running first.
    /// </summary>
    private bool _Flag_IgnoreContentView_Tapped = false;

    public MapPage()
      : this(true)
    {
    }

    /// <summary>
    /// When showHeaderBar is false, the back button and the navigation bar are both hidden.
    /// </summary>
    public MapPage(bool showHeaderBar)
    {
        this.InitializeComponent();

        _SpotListVM = new MapPageSpotListVM();
        SearchResultsPanel.BindingContext = _SpotListVM;

        chart = new ChartViewControlDNS(null);

        GeoLayerCollection geoLayerCollection;

        geoLayerCollection = new GeoLayerCollection();
        chart.GeoView.SetLayers(geoLayerCollection);

        _DpiMultiplicator = MauiProgram.ServiceProvider.GetService<IPlatformSpecific>().GetDPIMultiplicator();
        // Base-2 logarithm of the multiplier, passed to the chart layer: 2.0 gives 1, 4.0 gives 2
        // and 3.0 gives about 1.585.
        float i = (float)(Math.Log(_DpiMultiplicator) / Math.Log(2.0));

        GeoLayer chartLayer = ChartingApiWithoutIoc.CreateChartLayer(Obviria.BusinessObjects.ChartSource.OpenStreetMap, i);   
                                                               
        geoLayerCollection.Add(chartLayer);

        geoLayerCollection.Add(_MapPageLayer);
        _MapPageLayer.Priority = ChartLayerPriority.Debug;
        _MapPageLayer.Visible = true;

        GlobalScale.Scale = _DpiMultiplicator;

        SurfSpotDalMobile surfSpotDalMobile = new SurfSpotDalMobile();
        surfSpotDalMobile.Load();
        var spotLayer = new MapSurfSpotLayer(_DpiMultiplicator);
        spotLayer.Visible = true;
        geoLayerCollection.Add(spotLayer);

        // With a render loop, PaintSurface fires continuously, so queued gesture actions run on
        // the next frame even when nothing else is drawn.
        canvasView.HasRenderLoop = true;

        // The saved position is used only when its centre is not empty; otherwise the chart keeps
        // its default view.
        var state = Magma.Preferences.GetMapPosition3D();
        if (!state.Item1.IsEmpty)
        {
            chart.GeoView.Center = state.Item1;
            chart.GeoView.Level = state.Item2;
        }

        if (!showHeaderBar)
        {
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        Magma.Preferences.StartupSurfSpotFID_v22 = -666;
        PreferencesDAL.WritePreferences(Magma.Preferences);
    }

    private void OnCanvasView_PaintSurface(object sender, SKPaintGLSurfaceEventArgs args)
    {
        // Queued actions run before painting so this frame shows the latest gestures. Clearing
        // inside the same lock ensures no action added during the loop is dropped unrun.
        lock (_ToExecuteOnNextFrame)
        {
            foreach (var f in _ToExecuteOnNextFrame)
            {
                f();
            }
            _ToExecuteOnNextFrame.Clear();
        }

        _FPSStuff.OnFrame();
        double fps = _FPSStuff.FPS;

        // The chart is resized every frame from the render target's pixel size, so a rotation or
        // resize takes effect on the next paint.
        var canvasSize = new Size2D(args.BackendRenderTarget.Width, args.BackendRenderTarget.Height);
        var size = new Size2D(canvasSize.Width, canvasSize.Height);

        chart.SetSize(size);
        chart.Surface = args.Surface;
        chart.PaintOnSurface();

        float dpi = MauiProgram.ServiceProvider.GetService<IPlatformSpecific>().GetDPIMultiplicator();

        // Produces text such as "59.9FPS / x2".
        string str = string.Format($"{fps:0.0}FPS / x{dpi}", fps);

        SKPaint txtPaint = new SKPaint
        {
            Color = new SKColor(128, 128, 128)
        };

        SKFont textFont = new SKFont
        {
            Size = 20
        };

        // Drawn after the chart so the label stays on top of the map.
        args.Surface.Canvas.DrawText(str, 5, 20, textFont, txtPaint);

    }

    void OnPinchUpdated(object sender, Microsoft.Maui.Controls.PinchGestureUpdatedEventArgs e)
    {
        Console.WriteLine("Pinch scale="+e.Scale+" origin="+e.ScaleOrigin.X+" "+ e.ScaleOrigin.Y);
        // The origin is captured only when the pinch starts and is converted from 0..1 proportions
        // to pixels; later updates zoom around that same point.
        if(e.Status == GestureStatus.Started)
        {
            _PinchOrigin = Point01ToPixel(e.ScaleOrigin);
        }   
        
        if(e.Status == GestureStatus.Completed)
        {
            return;
        }

        // For example, Scale 1.05 gives 0.1, then 0.2, then 0.1 with a multiplier of 2; a Scale
        // below 1 gives a negative coefficient.
        float zoomCoef = (float)(e.Scale - 1) * 2;

        zoomCoef *= 2;
        zoomCoef /= _DpiMultiplicator;

        // Each queued lambda captures its own zoomCoef, but it reads _PinchOrigin only when the
        // frame runs it.
        lock (_ToExecuteOnNextFrame)
        {
            _ToExecuteOnNextFrame.Add(() =>
            {
                chart.OnZoomSpeedControl(_PinchOrigin, zoomCoef);
            });                   
        }

        Console.WriteLine("PINCH END");
    }

    private void ContentView_Panning(object sender, PanEventArgs e)
    {
        // Both the in-progress and the final pan events apply their delta through the same queued
        // scroll.
        _IsPanningMr = true;
        var delta = new Point2DF((float)e.DeltaDistance.X, (float)e.DeltaDistance.Y);
        PanTheView(delta);
    }

    private void ContentView_Panned(object sender, PanEventArgs e)
    {
        _IsPanningMr = false;
        var delta = new Point2DF((float)e.DeltaDistance.X, (float)e.DeltaDistance.Y);
        PanTheView(delta);
    }

    private void ContentView_Tapped(object sender, TapEventArgs e)
    {
        if (_Flag_IgnoreContentView_Tapped == false)
        {
            // Tap coordinates are scaled to pixels before the map is hit-tested.
            Point2D pt2D = new Point2D(
                (int)(_DpiMultiplicator * e.Center.X),
                (int)(_DpiMultiplicator * e.Center.Y));
            ClickTheMap(pt2D);

            ShowHideSearchResultPanel(false);
        }

        // Reset on every tap, so a panel tap suppresses only one map tap.
        _Flag_IgnoreContentView_Tapped = false;
    }

    // Recherche

    private void OnSearchBar_TextChanged(object sender, TextChangedEventArgs e)
    {
        // A null text becomes an empty string.
        string l = e.NewTextValue?.ToLower() ?? string.Empty;
        _SpotListVM.TypedText = l;

        if (!string.IsNullOrWhiteSpace(e.NewTextValue))
        {
            SearchBarEntryControl.TextColor = Colors.Black;
            SearchPanelResultHeader.IsVisible = false;
        }
        else
        {
            SearchBarEntryControl.TextColor = Microsoft.Maui.Graphics.Color.FromArgb("666");
            SearchPanelResultHeader.IsVisible = true;
        }
    }

    private async void OnSearchBarSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Also reached when the selection is cleared below; an empty selection returns here, so
        // clearing does not reopen anything.
        if (e.CurrentSelection.Count == 0)
        {
            return;
        }

        var selected = e.CurrentSelection.FirstOrDefault() as MapPageSpotVM;
        var surfSpotMobile = selected?.SurfSpot;
        if (surfSpotMobile != null)
        {
            OpenSpotForecasts(surfSpotMobile);

            _SpotListVM.TypedText = "";
            SearchBarEntryControl.Text = "";
            SearchResultPanelCollection.SelectedItem = null;
            await ShowHideSearchResultPanel(false);
        }
    }

    private void OnZoomOut_Clicked(object sender, EventArgs e)
    {
        chart.OnZoomAnimate(Obviria.Core.LatLon.Empty, -1, -1, true);
    }

    private void OnZoomIn_Clicked(object sender, EventArgs e)
    {
        chart.OnZoomAnimate(Obviria.Core.LatLon.Empty, 1, -1, true);
    }

    private void OnFavoriteButton_Clicked(object sender, EventArgs e)
    {
        // The sender must be an EmbeddedImageButton whose binding context is a MapPageSpotVM; the
        // favourite state is toggled and written at once.
        var spot = (sender as EmbeddedImageButton).BindingContext as MapPageSpotVM;

        if (spot.IsFavorite == false)
        {
            Magma.Favorites.Add(spot.SurfSpot);
        }
        else
        {
            Magma.Favorites.Remove(spot.SurfSpot);
        }

        Magma.WriteFavorites();

        _SpotListVM.RaiseProperyChanged();
    }

    private void OnFavoritesPanelSelection_Tapped(object sender, SelectionChangedEventArgs e)
    { 
    }

    private async void OnButtonSupport_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ContactSupportContentPage());
    }

    private void OnSearchResultPanel_Tapped(object sender, TapEventArgs e)
    {
       
        // Marks the following map tap as handled by this panel.
        _Flag_IgnoreContentView_Tapped = true;
    }

    private void OnFavoritesPanel_Tapped(object sender, TapEventArgs e)
    {
   
        _Flag_IgnoreContentView_Tapped = true;
    }

       
    private async void OnBackIcon_Clicked(object sender, EventArgs e)
    {
        await ShowHideSearchResultPanel(false);
        SearchBarEntryControl.Text = "";
    }

    private async void OnLoopIcon_Clicked(object sender, EventArgs e)
    {
        await ShowHideSearchResultPanel(true);
    }

    public void OpenSpotForecasts(SurfSpot spot)
    {
        var page = App.CreatePage(PageFactory.CreateFromBusinessObject(spot));   

        // Saving the view here lets the constructor restore the same centre and level the next
        // time the map page is built.
        Magma.Preferences.SetMapPosition3D(chart.GeoView.Center, chart.GeoView.Level);
        PreferencesDAL.WritePreferences(Magma.Preferences);

        Navigation.PushAsync(page);
    }

    // Touch

    private void ClickTheMap(Obviria.Core.Point2D pt2D)
    {
        // Updating the hover position at the tap point fills HoveredShapes with the spots under
        // it.
        chart.GeoView.OnMousePosition(pt2D, false);

        var list = chart.GeoView.HoveredShapes;
        // Exactly one hit opens that spot. More than one hit zooms in around the tap so
        // overlapping spots separate. Zero hits or a null list do nothing.
        if (list?.Count == 1)
        {
            var spot = list.First().BusinessObject as SurfSpot;
            // Only Name, FID and ShortName are copied into the spot handed to the forecast page.
            var surfSpot = new SurfSpot { Name = spot.Name, FID = spot.FID, ShortName = spot.ShortName };
       
            // The 1000 ms zoom and the one-second marker animation run first; a background task
            // waits the same second and then opens the forecasts on the main thread.
            chart.OnZoomAnimate(spot.Position, 0.5f, 1000);
            _MapPageLayer.StartAnim(spot.Position, TimeSpan.FromSeconds(1));

            Task.Factory.StartNew(() => {
                Thread.Sleep(1000);
                Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => OpenSpotForecasts(surfSpot));
            });          
        }
        else if (list?.Count > 1)
        {
            var center = chart.GeoView.PixelToPos(pt2D.ToPoint2DF());
        
            chart.OnZoomAnimate(center, 2, -1, true);
        }
    }

    private void PanTheView(Obviria.Core.Point2DF delta)
    {
        Logger.Debug($"D={delta.X},{delta.Y}");

        // Scaled to pixels; with a multiplier of 2, a delta of (10,-4) becomes (20,-8).
        delta = new Obviria.Core.Point2DF(_DpiMultiplicator * delta.X, _DpiMultiplicator * delta.Y); 
        

        lock (_ToExecuteOnNextFrame)
        {
            _ToExecuteOnNextFrame.Add(() =>
            {
                chart.OnPointerScroll(delta);
            });
        }
    }

    private Point2DF Point01ToPixel(Microsoft.Maui.Graphics.Point pt)
    {
        // Maps a 0..1 point to pixels: (0.5,0.25) on a 1080x1920 canvas gives (540,480).
        return new Point2DF(
               (float)(pt.X * chart.GeoView.CanvasSize.Width),
               (float)(pt.Y * chart.GeoView.CanvasSize.Height)
           );
    } 

    private async Task ShowHideSearchResultPanel(bool show)
    {
        // The panel fade and both icon fades start together and finish before the icon visibility
        // changes.
        var searchPanelTask = ShowHidePanel(SearchResultsPanel, show);
        var magnifierTask = LoopIcon.FadeTo(show ? 0 : 0.5);
        var backIconTask = BackIcon.FadeTo(show ? 0.5 : 0);

        await Task.WhenAll(searchPanelTask, magnifierTask, backIconTask);

        // On désactive/active les icones pour ne plus bloquer le touch sauf quand le panneau est affiché
        LoopIcon.IsVisible = !show;
        BackIcon.IsVisible = show;
    }

    private async Task ShowHidePanel(Microsoft.Maui.Controls.Frame frame, bool show)
    {
        // Opacity is set to 0 before the panel becomes visible so it fades in without first
        // appearing fully opaque; when hiding, IsVisible is cleared only after the fade ends.
        if (show)
        {
            frame.Opacity = 0;
            frame.IsVisible = true;
            await frame.FadeTo(1);
        }
        else
        {
            frame.Opacity = 1;
            await frame.FadeTo(0);
            frame.IsVisible = false;
        }
    }

    private async void OnSearchBar_Focused(object sender, FocusEventArgs e)
    {
        // The panel opens on focus only if it is hidden, so refocusing does not replay the
        // fade-in.
        if (SearchResultsPanel.IsVisible == false)
        {
            await ShowHideSearchResultPanel(true);
        }
    }
}
