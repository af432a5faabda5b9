/*
 * Shows a horizontally scrollable, zoomable multi-day surf forecast graph drawn with SkiaSharp
 * through a SurfometerSuperCanvas, with a day-detail popup, a connection-error popup and a
 * favorite toggle in the toolbar. Forecast data comes from a PageSurfometerWaw whose StateChanged
 * event runs PageWaw_Changed, which pushes data into the canvas, can capture an offscreen picture
 * to cross-fade, and shows or hides the error popup. Pan gestures feed a MomentumManager, and each
 * GL paint frame updates bounds, momentum, zoom and snap-to-day animations, copies the momentum
 * position into the canvas's left view position, then draws. Taps are scaled by the DPI multiplier
 * and hit-tested against day rectangles to open the detail popup. The plus button starts zoom
 * animators toggling between 1x and 3x, and the paint loop plays them.
 */
using System.Diagnostics;
using GenDrawing;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Shapes;
using ReefExplorer;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.Maui.Services;
using Obviria.Maui.Views.Controls;
using Obviria.WidgetImageFactory;
using Point = Microsoft.Maui.Graphics.Point;
using Size = Microsoft.Maui.Graphics.Size;
using Rectangle = System.Drawing.Rectangle;
using MELNERIO.Mobile.Business;
using MELNERIO.Mobile.Business.Pages;
using Path = System.IO.Path;

namespace Obviria.Maui.Views;

public partial class SurfometerPage3 : ContentPage
{
	/// <summary>
	/// Which of the three overlaid zoom buttons is showing; SetButtonPlusState cross-fades from the
	/// current one to the requested one.
	/// </summary>
	public enum ButtonPlusState
	{
		Plus,
		Minus,
		Cross,
	}

	private SurfometerSuperCanvas _SuperCanvas; // cairo dessin canvas

	private PageSurfometerWaw _PageWaw;
	/// <summary>
	/// Holds the horizontal scroll position (X) and its bounds; every frame copies X into the
	/// canvas, and the zoom and snap animations write their position back into X so both stay in
	/// step.
	/// </summary>
	private MomentumManager _MomentumManager;


    /// <summary>
    /// Zoom level animator and its companion for the left view position; both are set together by
    /// ButtonPlus_Clicked and cleared together when the zoom animation finishes.
    /// </summary>
    private EaseAnimer _ZoomFactorAnimer;
	private EaseAnimer _ZoomPositionAnimer;
	/// <summary>
	/// Snaps the view to the nearest whole day after scrolling stops at 1x; any running zoom
	/// animation cancels it.
	/// </summary>
	private EaseAnimer _ReplakToDayAnimer;
	private FpsStuff _FpsStuff;
	private IPlatformSpecific _PlatformSpecific;
	/// <summary>
	/// Replaced whenever the canvas Draw returns a new snapshot, and the order flag is cleared at
	/// that point.
	/// </summary>
	private GenBitmap? _BlurrySnapshot;
	/// <summary>
	/// Picture of the graph taken just before new internet data is applied; the paint loop draws it
	/// over the new graph with fading opacity, timed by _FadingOffscreenTimer.
	/// </summary>
	private GenBitmap? _FadingOffscreen;
	private static string FAVO_ON = "favo_oni";
	private static string FAVO_OFF = "favo_offi";
	private Stopwatch? _FadingOffscreenTimer;
	private bool _OrderNewBlurrySnapshot;
	private ButtonPlusState _State;
	/// <summary>
	/// Factor that scales gesture coordinates into the canvas's pixel space; taps and pan distances
	/// are both multiplied by it.
	/// </summary>
	private float _DpiMultiplicator;
	/// <summary>
	/// Set while a pan is in progress (by OnPan); the snap-to-day logic waits until it is false.
	/// </summary>
	private bool _IsTouchDown;
	/// <summary>
	/// Touch and pan flags and pan distance from the gesture events; they are only read by the
	/// debug overlay.
	/// </summary>
	private bool _IsTouchDownMr;
	private bool _IsPanningMr;
	private double _DeltaXPanMr;
	/// <summary>
	/// Integer part of CurrentDay at the last frame; a change triggers one haptic tick.
	/// </summary>
	private int _PreviousDayForHaptic;
	/// <summary>
	/// Guards ShowInfoSpot and HideInfoSpot so each runs only on a real state change, and makes any
	/// tap close an open popup.
	/// </summary>
	private bool _SurfDayInfoVisible;

	/// <summary>
	/// Started on the first paint frame.
	/// </summary>
	public Stopwatch DisplayStopWatch;

    /// <summary>
    /// Passes null, so the main constructor falls back to a default spot.
    /// </summary>
    public SurfometerPage3() : this(null)
    {
    }

	public SurfometerPage3(PageSurfometerWaw pageSurfometer)
	{
		InitializeComponent();

        _MomentumManager = new();

		// connecte l'event de la Toolbar
		DaToolbarItem.Clicked += DaToolbarItem_Clicked;

		// récupère le platformSpécific
		_PlatformSpecific = MauiProgram.ServiceProvider.GetService<IPlatformSpecific>();
		// Read before the canvas is built because the canvas constructor takes the multiplier.
		_DpiMultiplicator = _PlatformSpecific.GetDPIMultiplicator();

		// crée le cairo pour le graph principal
		var clientSize = new Size2D(500, 500);
		// The first graph day is today at local midday in the Paris time zone; the 500x500 client
		// size is replaced by the render target size on the first paint.
		var todayDate = SuperDate.FromNow(SuperTimeZone.Paris).LocalMidDay;
		_SuperCanvas = new SurfometerSuperCanvas(null, todayDate, clientSize, _DpiMultiplicator, 7, new HourMinMax(7, 21));

		_FpsStuff = new FpsStuff();
		InfoDayPopup.Tapped += InfoSpot_Tapped;
		InfoDayPopup.ButtonCloseClicked += InfoSpot_ButtonCloseClicked;

		NoConnectionMopup.RetryButtonClicked += NoConnectionPopup_RetryButtonClicked;
		NoConnectionMopup.LaterButtonClicked += NoConnectionPopup_LaterButtonClicked;

		LayerSwell._SW = null;

        // The debug toolbar button is added only for debug launches.
        if (Magma.Preferences.IsDebugLaunch == true)
        {
            var debugSettingToolbar = new ToolbarItem()
            {
                IconImageSource = "ButtonBug_64.png",
                Order = ToolbarItemOrder.Primary,
                Text = "Debug",
                Priority = 1, // sinon le favoris et glisse dans la liste
            };
            ToolbarItems.Add(debugSettingToolbar);
            debugSettingToolbar.Clicked += DebugSettings_ToolbarItem_Clicked;
        }


		// With no page given, the first spot whose upper-cased short name contains "LAB" is used;
		// FirstOrDefault yields null when none matches.
		pageSurfometer = pageSurfometer ?? new PageSurfometerWaw(Magma.SurfSpotList.Where(spot => spot.ShortName.ToUpper().Contains("LAB")).FirstOrDefault());
		this.SetSurfometerPage(pageSurfometer);


    }

    /// <summary>
    /// Binds the page to a forecast model, falling back to the current spot when given null, and
    /// starts its loading.
    /// </summary>
    public void SetSurfometerPage(PageSurfometerWaw pageSurfometer)
    {
        _PageWaw = pageSurfometer;
		if (_PageWaw == null)
		{
			_PageWaw = new PageSurfometerWaw(Magma.CurrentSpot);
        }
        this.Title = _PageWaw.Title;
		this.DaToolbarItem.IconImageSource = _PageWaw.IsFavorite ? FAVO_ON : FAVO_OFF;
        // Starting is read before Start() runs; when it was already true, the handler is run once
        // by hand after SetData, without waiting for an event. The handler is subscribed before
        // Start() so changes raised during Start are caught.
        var bLoadingFromCache = _PageWaw.Starting;
        _PageWaw.StateChanged += PageWaw_Changed;
        _PageWaw.Start();
		_SuperCanvas.SetData(_PageWaw.SurfSpotData);
		if (bLoadingFromCache)
			this.PageWaw_Changed();

    }

    /// <summary>
    /// Only hides the spinner; no reload is attempted.
    /// </summary>
    private void NoConnectionPopup_LaterButtonClicked()
	{
		this.Spinner.FadeTo(0, 500);
	}

	/// <summary>
	/// Waits two seconds before retrying the internet load.
	/// </summary>
	private async void NoConnectionPopup_RetryButtonClicked()
	{
		await Task.Delay(2000); // un peu d'attente avant
		_PageWaw.StartFromInternet();
	}

	/// <summary>
	/// Legend width in zoomed pixels; the legend scales with ZoomX like the day columns.
	/// </summary>
	private double ZoomedLegendWidth => _SuperCanvas.LegendWidthPixel * _SuperCanvas.ZoomX;

	/// <summary>
	/// Fractional index of the day column at the left edge of the plot area. Example: day width
	/// 300, legend 60, left position 540 gives (540+60)/300 = 2.0; a left position of -60 (the
	/// minimum bound) gives 0.
	/// </summary>
	private double CurrentDay => (_SuperCanvas.ZoomedViewLeftPosition + ZoomedLegendWidth) / _SuperCanvas.ZoomedDayWidth;

	/// <summary>
	/// Undoes the subscriptions made in OnAppearing so ad clicks and window resumes are handled
	/// only while the page is visible.
	/// </summary>
	protected override void OnDisappearing()
	{
		base.OnDisappearing();

		this.AdvertisingImage.Clicked -= AdvertisingImage_Clicked;
		var win = Microsoft.Maui.Controls.Application.Current?.Windows?.FirstOrDefault();
		if(win != null)
			win.Resumed -= Win_Resumed;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();

		// reset des couleurs en mode montagne
		MauiTools.ResetSystemBars();

		this.AdvertisingImage.Clicked += AdvertisingImage_Clicked;

		this.TryToShowAd();


		// log la page dans AppInsights
		var pvt = new PageViewTelemetry("Surfometer");
		pvt.Properties["Spot"] = _PageWaw.Spot.Name;
        MauiProgram.TelemetryClient.TrackPageView(pvt);

        var win = Microsoft.Maui.Controls.Application.Current?.Windows?.FirstOrDefault();
        if (win != null)
            win.Resumed += Win_Resumed;
    }



    /// <summary>
    /// After the app resumes, the first day is moved to today and data is reloaded from the
    /// internet while the spinner fades in.
    /// </summary>
    private async void Win_Resumed(object? sender, EventArgs e)
    {
		var todayDate = SuperDate.FromNow(SuperTimeZone.Paris).LocalMidDay;
		_SuperCanvas.SetFirstDay(todayDate);
		_PageWaw.StartFromInternet();
		await this.Spinner.FadeTo(1, 200);
    }


    /// <summary>
    /// Any failure opening the campaign link, including a missing campaign, is ignored.
    /// </summary>
    private async void AdvertisingImage_Clicked(object? sender, EventArgs e)
	{
		try
		{
            await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(Magma.AdvertisingManager.GetCurrentCampaign()?.Link, new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.SystemPreferred });
        }
		catch { }
	}


	private async Task TryToShowAd()
	{

	}

	/// <summary>
	/// Finds the day under the tap and toggles the detail popup. The tap x is scaled to pixels, and
	/// each day rectangle from -1 to 6 is shifted left by the view position before testing. The
	/// fixed y of 10 makes only the horizontal position matter. -666 means no day was hit. When the
	/// popup is already open, any tap closes it whether or not a day was hit.
	/// </summary>
	async void ContentView_Tapped(object? sender, MR.Gestures.TapEventArgs e)
	{
		Logger.Info($"ContentView_Tapped; _SurfDayInfoVisible={_SurfDayInfoVisible}");
		try
		{
			var x = (float)e.Center.X;
			x *= this._DpiMultiplicator;
			int clickedDayIndex = -666;
			for (int i = -1; i < 7; i++)
			{
                var dayRect = _SuperCanvas.GetDayRectangle(i);
				dayRect.Offset(-(float)_SuperCanvas.ZoomedViewLeftPosition, 0);
				if(dayRect.Contains(new Point2DF(x,10)))
				{
					clickedDayIndex = i;
                    Logger.Info($"ContentView_Tapped: Point=({e.Center.X:0},{e.Center.Y:0}); dayRect=(left={dayRect.Left}, right={dayRect.Right}); index={i}");
                    break;

                }
			}



			if(_SurfDayInfoVisible)
			{
				Logger.Info($"  ContentView_Tapped: will HideInfoSpot(); _SurfDayInfoVisible={_SurfDayInfoVisible}");
                await this.HideInfoSpot();
                Logger.Info($"  ContentView_Tapped: has HideInfoSpot(); _SurfDayInfoVisible={_SurfDayInfoVisible}");

            }
			else if(clickedDayIndex != -666)
			{
                Logger.Info($"  ContentView_Tapped: will ShowInfoSpot(); _SurfDayInfoVisible={_SurfDayInfoVisible}");
                await this.ShowInfoSpot(clickedDayIndex);
                Logger.Info($"  ContentView_Tapped: has ShowInfoSpot(); _SurfDayInfoVisible={_SurfDayInfoVisible}");
            }





        }
		catch(Exception err)
		{
			Logger.Error(err);
		}
		Logger.Info("ContentView_Tapped; End");
    }



	/// <summary>
	/// Tapping the popup itself closes it, but only on iOS and Android.
	/// </summary>
	private void InfoSpot_Tapped()
	{
        if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
        {
            Logger.Info($"InfoSpot_Tapped; _SurfDayInfoVisible={_SurfDayInfoVisible}");
            if (_SurfDayInfoVisible)
            {
                Logger.Info($"  ContentView_Tapped: will HideInfoSpot(); _SurfDayInfoVisible={_SurfDayInfoVisible}");
                this.HideInfoSpot();
                Logger.Info($"  ContentView_Tapped: has HideInfoSpot(); _SurfDayInfoVisible={_SurfDayInfoVisible}");

            }
        }
	}



    private void InfoSpot_ButtonCloseClicked()
    {
        Logger.Info($"  InfoSpot_ButtonCloseClicked");
        this.HideInfoSpot();


    }




    /// <summary>
    /// Does nothing if the state is unchanged. Otherwise the visible button fades out while
    /// rotating away, and the new one starts rotated the opposite way and turns back to 0 while
    /// fading in, all over 250 ms. Plus↔Minus uses 90°, and transitions involving Cross use 45°.
    /// The animations are not awaited, so they run together.
    /// </summary>
    private void SetButtonPlusState(ButtonPlusState state)
	{
		if(state == _State) return;

		switch (state)
		{
            case ButtonPlusState.Plus:
				if(_State == ButtonPlusState.Minus)
				{
					this.ButtonMinus.Rotation = 0;
					this.ButtonMinus.FadeTo(0, 250);
					this.ButtonMinus.RotateTo(-90, 250);

					this.ButtonPlus.Rotation = 90;
					this.ButtonPlus.FadeTo(1, 250);
					this.ButtonPlus.RotateTo(0, 250);
				}
				else
				{
					this.ButtonCross.Rotation = 0;
					this.ButtonCross.FadeTo(0, 250);
					this.ButtonCross.RotateTo(-45, 250);

					this.ButtonPlus.Rotation = 45;
					this.ButtonPlus.FadeTo(1, 250);
					this.ButtonPlus.RotateTo(0, 250);
				}
				break;
            case ButtonPlusState.Minus:
				if(_State == ButtonPlusState.Plus)
				{
					this.ButtonPlus.Rotation = 0;
					this.ButtonPlus.FadeTo(0, 250);
					this.ButtonPlus.RotateTo(90, 250);

					this.ButtonMinus.Rotation = -90;
					this.ButtonMinus.FadeTo(1, 250);
					this.ButtonMinus.RotateTo(0, 250);
				}
				else
				{
					this.ButtonCross.Rotation = 0;
					this.ButtonCross.FadeTo(0, 250);
					this.ButtonCross.RotateTo(45, 250);

					this.ButtonMinus.Rotation = -45;
					this.ButtonMinus.FadeTo(1, 250);
					this.ButtonMinus.RotateTo(0, 250);
				}
				break;
			case ButtonPlusState.Cross:
				if(_State == ButtonPlusState.Plus)
				{
					this.ButtonPlus.Rotation = 0;
					this.ButtonPlus.FadeTo(0, 250);
					this.ButtonPlus.RotateTo(45, 250);

					this.ButtonCross.Rotation = -45;
					this.ButtonCross.FadeTo(1, 250);
					this.ButtonCross.RotateTo(0, 250);
				}
				else
				{
					this.ButtonMinus.Rotation = 0;
					this.ButtonMinus.FadeTo(0, 250);
					this.ButtonMinus.RotateTo(-45, 250);

					this.ButtonCross.Rotation = 45;
					this.ButtonCross.FadeTo(1, 250);
					this.ButtonCross.RotateTo(0, 250);
				}
				break;
		}

		_State = state;
	}

	#region ===== INFO SURFDAY ======

	private async Task ShowInfoSpot(int dayIndex)
	{
		if(this._SurfDayInfoVisible)
			return;

		this._SurfDayInfoVisible = true;

		// Index -1 (the column before the first day) and a missing day are rejected.
		var surfDay = _PageWaw?.SurfDaysContainer?.Get(dayIndex);
		var surfDayDate = surfDay?.StartOfDayUtc;
		if(dayIndex == -1 || surfDay == null)
		{
			Logger.Error($"Surfometer3.ShowInfoSpot(dayIndex={dayIndex}) => surfDay is null.");
			return;
		}

		// Matches the WAW day whose first item date equals the surf day's UTC start; the result
		// may be null when none matches.
		var wawDay = _PageWaw.WAWTableViewModel.WAWDays.Where(day => day.Items.First().Date == surfDayDate).FirstOrDefault();
		this.BindingContext = surfDay;

        // Stays Angle.Empty when the model has no spot data.
        Angle offshoreWindHeading = Angle.Empty;
        if (_PageWaw?.SurfSpotData?.SurfSpot != null)
		{
            offshoreWindHeading = _PageWaw.SurfSpotData.SurfSpot.OffshoreWindHeading;
        }

        InfoDayPopup.Show(wawDay, surfDay, _PageWaw.Sunsetrise, offshoreWindHeading);
	}

	private async Task HideInfoSpot()
	{
		if(!_SurfDayInfoVisible)
			return;
		_SurfDayInfoVisible = false;

        InfoDayPopup.Hide();
	}

	#endregion

	/// <summary>
	/// Handler for the debug toolbar button added in the constructor.
	/// </summary>
	void DebugSettings_ToolbarItem_Clicked(object sender, EventArgs e)
	{

	}

	/// <summary>
	/// Toggles the favorite: records the analytics event, updates the model, swaps the toolbar icon
	/// and shows a toast with the page title.
	/// </summary>
	void DaToolbarItem_Clicked(object? sender, EventArgs e)
	{
		if(_PageWaw.IsFavorite)
		{
			MELNERIOAnalytics.OnFavoriteRemoved(_PageWaw.Title, MELNERIOAnalytics.ScreenType.Spots);
			_PageWaw.SetFavorite(false);
			DaToolbarItem.IconImageSource = FAVO_OFF;
            Toaster.Show(string.Format(MELNERIOStrings.FavoriteRemoved, _PageWaw.Title));

        }
		else
		{
            MELNERIOAnalytics.OnFavoriteAdded(_PageWaw.Title, MELNERIOAnalytics.ScreenType.Spots);
            _PageWaw.SetFavorite(true);
			DaToolbarItem.IconImageSource = FAVO_ON;
            Toaster.Show(string.Format(MELNERIOStrings.FavoriteAdded, _PageWaw.Title));
		}
    }



    /// <summary>
    /// Reacts to model state changes. errorCase starts as HidePopup, so loaded, None and Loading
    /// states never show the error popup, and only the three connection states do.
    /// </summary>
    private async void PageWaw_Changed()
	{
        MobileLogger.Log($"PageWaw_Changed() called; new state is {_PageWaw.State}");

        var errorCase = NoConnectionMopup.ErrorCase.HidePopup;
        switch (_PageWaw.State)
        {
            case PageSurfometerState.Loaded:
            case PageSurfometerState.LoadedFromInternet:

                _PlatformSpecific.DoHaptic(_PageWaw.State == PageSurfometerState.Loading ? 1 : 2 );
                // Only when new internet data arrives and scrolling has settled, the current
                // picture is drawn into a 1000x1000 offscreen before SetData, so the paint loop
                // can fade the old graph out over the new one.
                if(_PageWaw.State == PageSurfometerState.LoadedFromInternet && _MomentumManager.IsQuiet)
                {
                    _FadingOffscreen = GenBitmap.FromSize(new Size2D(1000, 1000), false);
                    using(var gg = GenGraphics.FromBitmap(_FadingOffscreen))
                    {
                        _SuperCanvas.Draw(gg, null);
                    }
                    _FadingOffscreenTimer = Stopwatch.StartNew();
                }

                _SuperCanvas.SetData(_PageWaw.SurfSpotData);
                // The spinner is hidden only after an internet load, not after a cache load.
                if(_PageWaw.State == PageSurfometerState.LoadedFromInternet)
                    this.Spinner.FadeTo(0, 500);

                MainThread.BeginInvokeOnMainThread(() =>
				{
					if(_PageWaw.State == PageSurfometerState.LoadedFromInternet)
					{
						Task.Factory.StartNew(async () =>
						{
							NoConnectionMopup.Hide();
						});
					}
				});
				break;
			case PageSurfometerState.NoInternetConnection:
				errorCase = NoConnectionMopup.ErrorCase.PasDeRéseau;
				break;
            case PageSurfometerState.InternetServerIsDown:
                errorCase = NoConnectionMopup.ErrorCase.ServeurInjoignable;
                break;
            case PageSurfometerState.GettingFromInternet:
                errorCase = NoConnectionMopup.ErrorCase.TentativeDeConnection;
                break;
            case PageSurfometerState.None:
				// RAS
				break;
			case PageSurfometerState.Loading:
				// RAS
				break;
		}
		if(errorCase != NoConnectionMopup.ErrorCase.HidePopup)
		{
			NoConnectionMopup.Show(errorCase);
		}

		Console.WriteLine("PageSurfometer_Changed() : " + _PageWaw.State + " DONE");

	}
	/// <summary>
	/// Renders one GL frame. The order matters: FPS tick, day-crossing haptic, client size from the
	/// render target, animations (which compute bounds from that size), momentum X into the canvas,
	/// then drawing. Drawing exceptions are logged and the frame is dropped.
	/// </summary>
	private void DaGl_PaintSurface(object? sender, SKPaintGLSurfaceEventArgs args)
	{
		if (DisplayStopWatch == null)
			DisplayStopWatch = Stopwatch.StartNew();


		var renderTargetSize = new Size2D(args.BackendRenderTarget.Width, args.BackendRenderTarget.Height);

		// 3. Obtenir le canevas Skia
		SKSurface surface = args.Surface;

		var grcontext = (sender as SKGLView).GRContext;


		_FpsStuff.OnFrame();


		// vérifie si on passe au delà du jour suivant
        if ((int)this.CurrentDay != _PreviousDayForHaptic)
        {
           // Truncation gives one tick per day boundary crossed; for example, going from 1.98 to
           // 2.01 fires once.
           _PreviousDayForHaptic = (int)this.CurrentDay;
           _PlatformSpecific.DoHaptic(0);
        }



		// ======= MISE A JOUR DES ANIMS, BOUNDS ET MOMENTUM


		this._SuperCanvas.ClientSize = renderTargetSize;

		// Must come after ClientSize is set, because the momentum bounds are computed from it.
		this.ManageReplakAndBoundAndZoomAnimations();


		// Momentum X wins here, but the animations already wrote their positions into it, so they
		// stay consistent.
		this._SuperCanvas.ZoomedViewLeftPosition = _MomentumManager.X;

		// EXEC DU GdiDrawing

		try
		{


			using (var gg = new GenGraphics(surface, renderTargetSize))
			{
    			gg.Clear(global::GenDrawing.GenColor.Black);

				// appel du Draw (canvasview.cs)
				var newBlurrySnapshot = _SuperCanvas.Draw(gg, grcontext, _OrderNewBlurrySnapshot);


				if(newBlurrySnapshot != null)
				{
					_BlurrySnapshot = newBlurrySnapshot;
					_OrderNewBlurrySnapshot = false;
				}

				// fading offscreen
				if(_FadingOffscreen != null && _FadingOffscreenTimer != null)
				{
					// Alpha falls linearly to zero over 250 ms; at 100 ms it is 1 - 100/250 = 0.6,
					// and after 250 ms the image is no longer drawn.
					var alpha = 1f - (_FadingOffscreenTimer.ElapsedMilliseconds/250f);
					if(alpha > 0)
						gg.DrawImage(_FadingOffscreen, alpha);
				}

				if(Magma.Preferences.IsDebugLaunch)
				{
                    var messageDown = _IsTouchDown ? " [DOWN]" : "";
                    var messageDownMr = _IsTouchDownMr ? " [DOWN MR]" : "";
                    var messagePanningMr = _IsPanningMr ? $" [PANNING MR {_DeltaXPanMr}]" : "";

                    // Debug overlay lines are placed and sized in DPI-scaled units, starting 30
                    // units from the top.
                    int textY = (int)(30 * _DpiMultiplicator);
					float size = 8 * _DpiMultiplicator;
					float linePitch = size * 1.3f;
					if(Magma.Preferences.DebugLayerMomentumInformations)
					{
						gg.DrawText(messageDown + messageDownMr + messagePanningMr, "arial", size, global::GenDrawing.GenColor.Black, new Point2DF(2 * _DpiMultiplicator, textY));
						textY += (int)(linePitch);
						gg.DrawText($"xDay={CurrentDay:0.00}", "arial", size, global::GenDrawing.GenColor.Black, new Point2DF(2 * _DpiMultiplicator, textY));
						textY += (int)(linePitch);
                        gg.DrawText($"X={_MomentumManager.X:0.0} Right={(_MomentumManager.X+_SuperCanvas.ZoomedDayWidth):0.0} Bounds={_MomentumManager.Bounds.Min:0.0},{_MomentumManager.Bounds.Max:0.0}", "arial", size, global::GenDrawing.GenColor.Black, new Point2DF(2 * _DpiMultiplicator, textY));
						textY += (int)(linePitch);
                    }
					if(Magma.Preferences.DebugLayerFPS)
					{
						// The tiny constant keeps the milliseconds-per-frame division finite when
						// FPS is zero.
						gg.DrawText($"{_FpsStuff.FPS:0.0} ({1000/(_FpsStuff.FPS + 0.00001):0.0}ms)", "arial", size*2, global::GenDrawing.GenColor.Black, new Point2DF(2 * _DpiMultiplicator, textY));
						textY += (int)(linePitch * 2);
					}
				}

			}
		}
		catch(Exception err)
		{
			Logger.Error(err);
		}
	}

	/// <summary>
	/// Updates scroll bounds and momentum, then applies the zoom animation, or at 1x the
	/// snap-to-day animation. Bounds run from -legend (day 0 just right of the legend) to document
	/// width minus visible plot width minus legend. Example: client 1060, legend 60, zoomed
	/// document 3000 gives plot 1000 and bounds (-60, 1940), with bounce size 200.
	/// </summary>
	private void ManageReplakAndBoundAndZoomAnimations()
	{
		var legendWidthPixels = (float)_SuperCanvas.LegendWidthPixel;
        var surfoslotWidth = (float)(_SuperCanvas.ClientSize.Width - _SuperCanvas.LegendWidthPixel);
        _MomentumManager.Bounds = new MinMax(-legendWidthPixels, (float)(_SuperCanvas.ZoomedDocumentWidth - surfoslotWidth - legendWidthPixels));


		_MomentumManager.BounceSize = _MomentumManager.Bounds.Size / 10;

		_MomentumManager.OnFrame();

		// A running zoom takes priority; it drives the view position, writes it back to momentum
		// and cancels any snap.
		if(_ZoomFactorAnimer != null)
		{
			_ZoomFactorAnimer.OnFrame();
			if(_ZoomPositionAnimer != null)
				_ZoomPositionAnimer.OnFrame();

			var zoomFactor = _ZoomFactorAnimer.Position;
			_SuperCanvas.Zoom(zoomFactor);
			if(_ZoomPositionAnimer != null)
				_SuperCanvas.ZoomedViewLeftPosition = _ZoomPositionAnimer.Position;

			if(_ZoomFactorAnimer.IsFinished)
			{
				_ZoomFactorAnimer = null;
				_ZoomPositionAnimer = null;
			}

			_MomentumManager.X = (float)_SuperCanvas.ZoomedViewLeftPosition;

			_ReplakToDayAnimer = null;
		}
		else if(_SuperCanvas.ZoomX == 1) // anim replak
		{
			if(_ReplakToDayAnimer != null)
			{
				_ReplakToDayAnimer.OnFrame();
				_SuperCanvas.ZoomedViewLeftPosition = _ReplakToDayAnimer.Position;
				_MomentumManager.X = (float)_SuperCanvas.ZoomedViewLeftPosition;
				if(_ReplakToDayAnimer.IsFinished)
					_ReplakToDayAnimer = null;
			}
			else if(!_IsTouchDown && _MomentumManager.IsQuiet) // attend la fin du momentum
			{
				var currentDay = this.CurrentDay;
				// Snaps only when more than 0.01 day off a whole day. Example: day 2.4, day width
				// 300, legend 60 targets 2*300-60 = 540, reached linearly in 0.25 s.
				if(Math.Abs(currentDay - Math.Round(currentDay)) > 0.01) // si on n'est pas déjà recalé sur un jour
				{
					var targetZVLP = Math.Round(currentDay) * _SuperCanvas.ZoomedDayWidth - this.ZoomedLegendWidth;
					_ReplakToDayAnimer = new EaseAnimer(Duration.FromSeconds(0.25), _SuperCanvas.ZoomedViewLeftPosition, targetZVLP, EaseAnimer.EaseType.Linear);
				}
			}
		}
		else
		{
			_ReplakToDayAnimer = null;
		}

    }

	/// <summary>
	/// When the popup is open, the click only closes it. Otherwise it toggles zoom between 1x and
	/// 3x over 0.5 s and swaps the button icon.
	/// </summary>
	private async void ButtonPlus_Clicked(object sender, EventArgs e)
	{
		var zoomX = _SuperCanvas.ZoomX;
		var duration = Duration.FromSeconds(0.5);
        if (_SurfDayInfoVisible)
        {
            this.HideInfoSpot();

        }
		else if(zoomX == 1)
		{
            // aller vers zoomX=3
            _ZoomFactorAnimer = new EaseAnimer(duration, 1, 3);

			// The target uses the unzoomed day width times 3, the zoom being animated toward, and
			// places the view a quarter day into the current day. Example: day 2.7, width 100,
			// legend 60 gives 2.25*300-60 = 615.
			var targetZvlp = ((int)CurrentDay + 0.25f) * (_SuperCanvas.Layout.Pixel.SurfoDayWidth * 3d) -  _SuperCanvas.Layout.Pixel.LegendWidth;
			_ZoomPositionAnimer = new EaseAnimer(duration, _SuperCanvas.ZoomedViewLeftPosition, targetZvlp);
			SetButtonPlusState(ButtonPlusState.Minus);
		}
		else
		{
            // aller vers zoomX=1
            _ZoomFactorAnimer = new EaseAnimer(duration, zoomX, 1);

            // Zooming out aligns the view to the start of the current whole day at 1x.
            var targetZvlp = (int)this.CurrentDay * _SuperCanvas.Layout.Pixel.SurfoDayWidth - _SuperCanvas.Layout.Pixel.LegendWidth;
			_ZoomPositionAnimer = new EaseAnimer(duration, _SuperCanvas.ZoomedViewLeftPosition, targetZvlp);
			SetButtonPlusState(ButtonPlusState.Plus);
		}
	}


	void ContentView_Down(object sender, MR.Gestures.DownUpEventArgs e)
	{
		_IsTouchDownMr = true;
	}

	void ContentView_Up(object sender, MR.Gestures.DownUpEventArgs e)
	{
		_IsTouchDownMr = false;
	}



	/// <summary>
	/// TotalDistance is the distance since the pan began, not the change since the last event.
	/// </summary>
	void ContentView_Panning(object sender, MR.Gestures.PanEventArgs e)
	{
        _IsPanningMr = true;
        this.OnPan(e.TotalDistance.X, MomentumState.Doing);
	}

	void ContentView_Panned(object sender, MR.Gestures.PanEventArgs e)
	{
		_IsPanningMr = false;
		this.OnPan(e.TotalDistance.X, MomentumState.Completed);
	}

	/// <summary>
	/// Scales the pan distance to pixels and forwards it to the momentum manager. Doing marks the
	/// touch as down, which blocks snapping. Completed hands over the final distance and releases
	/// it.
	/// </summary>
	private void OnPan(double deltaXTotal, MomentumState state)
    {
		deltaXTotal = _DpiMultiplicator * deltaXTotal;
		switch(state)
        {
            case MomentumState.Doing:
                _MomentumManager.OnPanning((float)deltaXTotal);
				_DeltaXPanMr = deltaXTotal;
                _IsTouchDown = true;
                break;
            case MomentumState.Completed:
                _MomentumManager.OnPanFinished((float)deltaXTotal);
                _IsTouchDown = false;
				_DeltaXPanMr = 0;
                break;
        }
    }

    /// <summary>
    /// Distinguishes a pan update from the end of a pan for OnPan.
    /// </summary>
    enum MomentumState
    {
        Doing,
        Completed,
    }


}
