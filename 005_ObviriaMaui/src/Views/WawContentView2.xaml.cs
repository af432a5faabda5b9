/*
 * Draws an hourly surf and weather table of 24 rows onto a Skia canvas, with columns for hour,
 * wave height, wave period or direction, a weather icon and wind. Populate stores the day's data
 * and invalidates the canvas. PaintSurface then derives cell sizes from the pixel width and calls
 * Draw, which reads the data stored by Populate. Draw also records where two column titles were
 * drawn. Frame_Down hit-tests touches against those rectangles to flip two display preferences,
 * save them and redraw. It then sets _IgnoreNextTap so that StackLayout_Tapped swallows the tap
 * that follows instead of raising Tapped.
 */
using System.Diagnostics;
using System.CodeDom.Compiler;
using Obviria.Maui.Services;
using Platform = Obviria.Maui.Services.Platform;
using GenDrawing;
using MR.Gestures;
using ReefExplorer;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreUnits;
using Obviria.WidgetImageFactory;
using Obviria.WidgetModels;
using MELNERIO.Mobile.Business;

namespace Obviria.Maui.Views;

public partial class WawContentView2 : Microsoft.Maui.Controls.ContentView
{
    /// <summary>
    /// Per-hour view models read by Draw; while null, Draw paints only the header row.
    /// </summary>
    private WAWDay _WAWDay;
    private SurfDay _SurfDay;
    /// <summary>
    /// Sunrise in Item1 and sunset in Item2; their UTC hours decide night shading, and Item1's time
    /// zone is attached to each row's date.
    /// </summary>
    private (SuperDate, SuperDate) _Sunsetrise;
    /// <summary>
    /// Stays true until the first draw that has data has finished fading out the overlay.
    /// </summary>
    private bool _FirstDraw = true;
    /// <summary>
    /// Reference heading passed to every wind arrow; Angle.Empty until Populate supplies one.
    /// </summary>
    private Angle _OffshoreWindHeading;
    private Platform _Platform;
    /// <summary>
    /// Started on the first draw that has data; when Draw is asked to animate, each row's fade-in
    /// progress comes from its elapsed time.
    /// </summary>
    private Stopwatch _AppearanceStopWatch;
    /// <summary>
    /// Canvas-pixel rectangle of the wave height title, rewritten on every draw and hit-tested by
    /// Frame_Down.
    /// </summary>
    private Rectangle2D _WaveHeightTitleRect;
    private Rectangle2D _WavePeriodTitleRect;
    /// <summary>
    /// Set when Frame_Down consumes a touch on a title, so the next tap does not also raise Tapped.
    /// </summary>
    private bool _IgnoreNextTap;
    public event Action Tapped;

    public WawContentView2()
    {
        InitializeComponent();

        _OffshoreWindHeading = Angle.Empty;

        SunSetRiseWidget.SuperStart();

        var aPS = MauiProgram.ServiceProvider.GetService<IPlatformSpecific>();
        Size2D displaySize = aPS.GetDisplayTrueSize();
        float DPIMultiplicator = aPS.GetDPIMultiplicator();
        _Platform = aPS.GetPlatform();

        float paddingH = 10 * DPIMultiplicator;
        float widthMinusPadding = displaySize.Width - (2 * paddingH);
        // 0.13 of the width is the row height PaintSurface uses, and 25 rows cover a half-row
        // header, 24 data rows and a half-row model footer. Example: width 1080 at multiplier
        // 2.625 gives padding 26.25, usable width 1027.5 and 3339 pixels.
        int cellWidth = (int)(widthMinusPadding * 0.13 * 25);
        float widthMargin = widthMinusPadding / aPS.GetDPIMultiplicator();
        // Dividing by the DPI multiplier turns pixels into the device-independent units that
        // HeightRequest expects; 3339 / 2.625 ≈ 1272.
        float heightMargin = cellWidth / aPS.GetDPIMultiplicator();

        HourByHourCanvasTop2.HeightRequest = heightMargin;
    }

    public static string ComputeIconFileName(BusinessObjects.WeatherItem.CloudIcon cloudIcon)
    {
        // The icon enum value's name becomes part of the file name, which Draw passes to
        // ResourceBitmaps.Get.
        return $"Weather_64_{cloudIcon}.png";
    }

    /// <summary>
    /// Stores the data only and requests a repaint; the drawing happens later in the canvas
    /// PaintSurface handler.
    /// </summary>
    public async void Populate(WAWDay wawDay, SurfDay surfDay, (SuperDate, SuperDate) sunsetrise, Angle offshoreWindHeading)
    {
        _Sunsetrise = sunsetrise;
        _OffshoreWindHeading = offshoreWindHeading;

        // The sunrise and sunset widget is started only for day number 0 and is hidden for every
        // other day.
        if (surfDay.DayNumber == 0)
        {
            SunSetRiseWidget.SuperStart();
        }
        else
        {
            SunSetRiseWidget.IsVisible = false;
        }

        _WAWDay = wawDay;
        _SurfDay = surfDay;

        HourByHourCanvasTop2.InvalidateSurface();
    }

    private static string DataModelFIDToText(int fid)
    {
        // Maps a data model id to the label shown in the footer. Several ids share one label, and
        // any id not listed yields "-".
        return (fid) switch
        {
            DataModel.GFS => "GFS",
            DataModel.SST => "SST",
            DataModel.WW3 => "WW3",
            DataModel.PREVIMER_GLOBAL => "Previmer",
            DataModel.PREVIMER_NORGAS_2MIN => "Previmer",
            DataModel.PREVIMER_MED_6MIN => "Previmer",
            DataModel.WC => "WC",
            DataModel.FNMOC_MED => "FNMOC MED",
            DataModel.GWES => "GWES",
            16 => "OFS",
            DataModel.COP_MEDSEA => "Copernicus",
            DataModel.COP_NWSHELF => "Copernicus",
            DataModel.COP_WAVE_NWSHELF => "Copernicus",
            DataModel.COP_WAVE_MEDSEA => "Copernicus",
            DataModel.AROME => "Arome",
            DataModel.AROME_HR => "Arome",
            DataModel.ARPEGE => "Arpège",
            _ => "-",
        };
    }
    private void StackLayout_Tapped(object sender, TapEventArgs e)
    {
        // One tap is swallowed after a title toggle; only later taps are marked handled and raise
        // Tapped.
        if (_IgnoreNextTap)
        {
            _IgnoreNextTap = false;
            return;
        }

        e.Handled = true;
        Tapped?.Invoke();

    }

    /// <summary>
    /// Maps Beaufort force linearly onto a scale from 0.5 upward, clamped at force 7. Example: 3.5
    /// Bft gives 0.5 + 0.5 / 1.3 ≈ 0.885, and 7 Bft or more gives ≈ 1.269.
    /// </summary>
    public static float ComputeWindArrowScaling(WindSpeed ventForce)
    {
        float WindMaxBeaufort = 7f;
        float lRelativeValue = (float)ventForce.Beaufort / WindMaxBeaufort;
        if (lRelativeValue > 1)
            lRelativeValue = 1;
        float lScaling = 0.5f + lRelativeValue / 1.3f;
        return lScaling;
    }

    /// <summary>
    /// Clears to white and draws a half-height header of five titles, then the 24 hourly rows, then
    /// a footer naming the wind models. Each column is one cellWidth wide and is reached by
    /// shifting the rectangle right.
    /// </summary>
    private async void Draw(GenGraphics screenGraphics, int cellWidth, int cellHeight, int totalWidthPixel, bool animate)
    {
        screenGraphics.Clear(GenColor.White);
        string lFontName;
        GenColor lFontColor;

        if (_Platform == Platform.Android)
        {
            lFontName = "Roboto";
            lFontColor = GenColor.FromArgb(200, GenColor.Black);
        }
        else
        {
            lFontName = "Arial";
            lFontColor = GenColor.FromArgb(255, GenColor.Black);
        }


        bool lMesure = false;
        int y = 0;

        // Every font and inner size scales with cell width. Example: cellWidth 216 gives size ≈
        // 3.86, an hour font of ≈ 38.6 and a header font of ≈ 27.
        float size = cellWidth / 56f;
        float hourFontSize = size * 10;
        float headerFontSize = size * 7;

        // Header cells are half a row high, and the -1 leaves a one-pixel gap between cells.
        Rectangle2D rectangle = new(0, y, cellWidth - 1, cellHeight / 2 - 1);
        // Header
        screenGraphics.DrawText("Heure", lFontName, headerFontSize, lFontColor, rectangle.ToRectangle2DF(),
            lMesure, GenStringAlignment.Center, GenStringAlignment.Center, true);


        rectangle = rectangle.Shift(new Size2D(cellWidth, 0));

        screenGraphics.DrawText("Taille (m)", lFontName, headerFontSize, lFontColor, rectangle.ToRectangle2DF(),
            lMesure, GenStringAlignment.Center, GenStringAlignment.Center, true);
        // Kept so that Frame_Down can tell when a touch lands on this title.
        _WaveHeightTitleRect = rectangle;


        rectangle = rectangle.Shift(new Size2D(cellWidth, 0));

        screenGraphics.DrawText($"Période (s)", lFontName, headerFontSize, lFontColor, rectangle.ToRectangle2DF(),
            lMesure, GenStringAlignment.Center, GenStringAlignment.Center, true);
        _WavePeriodTitleRect = rectangle;


        rectangle = rectangle.Shift(new Size2D(cellWidth, 0));


        screenGraphics.DrawText("Météo", lFontName, headerFontSize, lFontColor, rectangle.ToRectangle2DF(),
            lMesure, GenStringAlignment.Center, GenStringAlignment.Center, true);

        rectangle = rectangle.Shift(new Size2D(cellWidth, 0));

        screenGraphics.DrawText($"Vent", lFontName, headerFontSize, lFontColor, rectangle.ToRectangle2DF(),
            lMesure, GenStringAlignment.Center, GenStringAlignment.Center, true);

        // Décale une ligne
        y += (cellHeight / 2);

        // Lignes de données
        if (_WAWDay?.WawItemViewModels[0] != null)
        {
            if (_AppearanceStopWatch == null)
            {
                _AppearanceStopWatch = Stopwatch.StartNew();
            }
            double lElapsedMs = _AppearanceStopWatch.ElapsedMilliseconds;

            for (var hour = 0; hour < 24; hour++)
            {
                var lWAWItemViewModel = _WAWDay?.WawItemViewModels[hour];
                // Row h starts fading in at h × 100 ms and is complete 500 ms later. At 750 ms row
                // 3 has (750 − 300) / 500 = 0.9 while row 8 is negative. Later rows always have
                // lower progress, so once one row is skipped every later row is too, and y stays
                // consistent.
                double lRowProgress = (lElapsedMs - (hour * 100)) / 500;
                if (!animate)
                    lRowProgress = 1;
                if (lRowProgress < 0)
                    continue;
                if (lRowProgress > 1)
                    lRowProgress = 1;

                // Si on est en dehors de la période entre le lever et le coucher du soleil
                bool lIsNightTime = false;
                WAWItem lWawItem = lWAWItemViewModel.GetItem();
                var lItemDate = new SuperDate(new UtcDate(lWawItem.Date), _Sunsetrise.Item1.TimeZone);
                int lSunriseHour = _Sunsetrise.Item1.UtcDate.Hour;
                int lSunsetHour = _Sunsetrise.Item2.UtcDate.Hour;
                // When sunrise hour ≤ sunset hour, night is at or before sunrise or at or after
                // sunset; with 6 and 20, hours 5 and 21 are night. Otherwise daylight spans UTC
                // midnight; with 22 and 10, hour 15 is night. Both boundary hours count as night.
                if (lSunriseHour <= lSunsetHour
                    ? (lItemDate.UtcDate.Hour <= lSunriseHour || lItemDate.UtcDate.Hour >= lSunsetHour)
                    : (lItemDate.UtcDate.Hour <= lSunriseHour && lItemDate.UtcDate.Hour >= lSunsetHour))
                    lIsNightTime = true;

                // Dessin du bloc d'heure
                rectangle = new Rectangle2D(0, y, cellWidth - 1, cellHeight - 1);
                if (lIsNightTime)
                    screenGraphics.FillRectangle(rectangle, GenColor.FromArgb(200, 200, 210));

                if (lWAWItemViewModel != null)
                    screenGraphics.DrawText(lWAWItemViewModel.Hour, lFontName, hourFontSize, lFontColor, rectangle.ToRectangle2DF(),
                        lMesure, GenStringAlignment.Center, GenStringAlignment.Center, true);

                rectangle = rectangle.Shift(new Size2D(cellWidth, 0));
                // The swell cell background comes from the view model's colour before any text is
                // drawn over it.
                screenGraphics.FillRectangle(rectangle, lWAWItemViewModel.Swell1GenColor);

                var lRectangleF = rectangle.ToRectangle2DF();

                // Dessin de la houle
                if (lWAWItemViewModel != null)
                {
                    // HS + ENERGIE
                    if (Magma.Preferences.OptionDrawWaveEnergy)
                    {
                        var dims = new Size2DF(22f * size, 9f * size);
                        // The height text area shrinks by the energy box height and half its width
                        // so the two labels do not overlap.
                        lRectangleF = new Rectangle2DF(rectangle.Left, rectangle.Top, rectangle.Width - dims.Width / 2, rectangle.Height - dims.Height);

                        float margin = 1 * size;
                        float fonteSize = 6 * size;
                        // The energy box is 22 × 9 size units, inset by one unit from the cell's
                        // bottom-right corner, on a translucent black fill.
                        var rectangleEnergy = new Rectangle2DF(rectangle.Right - dims.Width - margin, rectangle.Bottom - dims.Height - margin, dims.Width, dims.Height);
                        screenGraphics.FillRectangle(rectangleEnergy, GenColor.FromArgb(50, GenColor.Black));
                        screenGraphics.DrawText(lWAWItemViewModel.HsEnergy, lFontName, fonteSize, GenColor.White, rectangleEnergy, false, GenStringAlignment.Center, GenStringAlignment.Center, true);
                    }

                    // HS
                    screenGraphics.DrawText(lWAWItemViewModel.HsHeight, lFontName, 16f * size, lFontColor, lRectangleF, lMesure, GenStringAlignment.Center, GenStringAlignment.Center, true);
                }

                rectangle = rectangle.Shift(new Size2D(cellWidth, 0));

                // TP + ANGLE NUMERIQUE
                if (lWAWItemViewModel != null)
                {
                    if (Magma.Preferences.OptionNumericDirection)
                    {
                        // Period
                        var textRectangleHsPeriod = rectangle.ToRectangle2DF();
                        // The period takes the top two thirds. The bottom third is split into
                        // three quarters for the numeric degrees and one quarter for the arrow.
                        textRectangleHsPeriod.Height = 2 * rectangle.Height / 3;
                        screenGraphics.DrawText(lWAWItemViewModel.HsPeriod, lFontName, 16f * size, lFontColor, textRectangleHsPeriod, lMesure,
                            GenStringAlignment.Center, GenStringAlignment.Center, true);

                        // Direction numérique
                        var textRectangleHsDir = new Rectangle2DF(rectangle.Left, textRectangleHsPeriod.Bottom, rectangle.Width * 0.75f, rectangle.Height - textRectangleHsPeriod.Height);
                        screenGraphics.DrawText($"{(int)lWAWItemViewModel.HsDir}°", lFontName, 8f * size, lFontColor, textRectangleHsDir, lMesure,
                            GenStringAlignment.Center, GenStringAlignment.Center, true);

                        // Flèche houle
                        var windItem = new WindItem(lWAWItemViewModel.HsDir + 180, 1, DateTime.Now);
                        var arrowRectangle = new Rectangle2DF(textRectangleHsDir.Right, textRectangleHsDir.Top, rectangle.Width - textRectangleHsDir.Width, textRectangleHsDir.Height);

                        LayerWind.DrawFlecheVent(screenGraphics,
                            arrowRectangle.Center, Angle.Angle0, windItem, 12, 0, 99999, 1, true, false, size, lFontName);
                    }
                    else
                    {
                        // Flèche houle
                        LayerSwell lSwellDrawingLayer = new LayerSwell(null, null, (Swell)null, null, LatLon.Empty);

                        // The angle is scaled by row progress, so while a row fades in the arrow
                        // turns into place; at progress 1 it is unchanged.
                        lSwellDrawingLayer.DrawFlecheVague(screenGraphics, (Point2DF)rectangle.Center,
                            (float)((lWAWItemViewModel.HsDir + 180) * lRowProgress), lWAWItemViewModel.GetItem().Swell.Tp, size, false, true, true);
                    }
                }

                rectangle = rectangle.Shift(new Size2D(cellWidth, 0));

                WeatherItem lWeather = lWAWItemViewModel?.GetItem().Weather;
                if (lWeather != null)
                {
                    // Weather icon
                    GenBitmap lWeatherBitmap = ResourceBitmaps.Get(ComputeIconFileName(lWeather.ComputeIcon()));
                    var lRectangle = rectangle;
                    // The icon is drawn square, with width set to the cell height, and centred
                    // horizontally in its cell.
                    lRectangle.Width = rectangle.Height;
                    lRectangle.X = rectangle.Left + ((rectangle.Width - rectangle.Height) / 2);
                    screenGraphics.DrawImage(lWeatherBitmap, lRectangle.ToRectangle2DF());
                }

                rectangle = rectangle.Shift(new Size2D(cellWidth, 0));

                if (lWeather != null)
                {
                    // Vent
                    WindSpeed lWindSpeed = WindSpeed.FromSpeed(lWAWItemViewModel.GetWindSpeed());
                    var windItem = new WindItem
                    {
                        WindHeading = Angle.FromDeg(lWAWItemViewModel.WindDir),
                        Force = lWindSpeed.MeterPerSecond
                    };

                    // Each wind arrow is drawn relative to the offshore heading stored by
                    // Populate.
                    LayerWind.DrawFlecheVent(screenGraphics, (Point2DF)rectangle.Center, _OffshoreWindHeading, windItem, 35, 0f, 99999, 1, true, false, size, lFontName);
                }

                // Widened to the whole row so that the fade overlay covers every column.
                rectangle = new Rectangle2D(0, rectangle.Top, totalWidthPixel, rectangle.Height);
                if (lRowProgress != 1)
                {
                    // White overlay whose alpha shrinks as the row appears; progress 0.9 gives
                    // alpha 25.
                    var lFadeColor = GenColor.FromArgb((byte)((1 - lRowProgress) * 255), GenColor.White);
                    screenGraphics.FillRectangle(rectangle, lFadeColor);
                }

                y += cellHeight;
            }

            // Affichage des modèles de vent
            var lWeatherModelFids = _WAWDay.WawItemViewModels.Select((t) => t.GetItem().WeatherDataModelFID).Distinct().Where((t) => t != -1);
            string lModels = $"{(lWeatherModelFids.Count() > 1 ? "Modèles" : "Modèle")} de vent: ";
            bool lFirst = true;
            foreach (var lItem in lWeatherModelFids)
            {
                if (!lFirst)
                    lModels += ", ";
                lModels += DataModelFIDToText(lItem);
                lFirst = false;
            }
            // The footer sits half a row high below the last row, inset 2 pixels from the left.
            Rectangle2DF lSourceRectangle = new Rectangle2DF(2, y, totalWidthPixel, cellHeight / 2);
            screenGraphics.DrawText(lModels, lFontName, headerFontSize, GenColor.FromArgb(150, GenColor.Black), lSourceRectangle,
                false, GenStringAlignment.Near, GenStringAlignment.Center, true);

            if (_FirstDraw)
            {
                // Fades the overlay out over 700 ms on the first draw that has data; _FirstDraw
                // clears only after the awaited fade ends.
                await overlayFrame.FadeTo(0, 700);
            }

            _FirstDraw = false;
        }
    }

    private void HourByHourCanvasTop2_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
    {
        int totalWidthPixel = e.Info.Width;
        // Rows are 0.13 of the width and the five columns share the width equally; 1080 pixels
        // gives rows of 140 and columns of 216.
        int cellHeight = (int)(totalWidthPixel * 0.13);
        int cellWidth = totalWidthPixel / 5;
        using var screenGraphics = new GenGraphics(e.Surface, new Size2D(e.Info.Width, e.Info.Height), true);
        // Animate is false here, so every row is drawn at full progress.
        Draw(screenGraphics, cellWidth, cellHeight, totalWidthPixel, false);
    }

    private void Frame_Tapped(object? sender, TapEventArgs e)
    {
    }

    private void Frame_Down(object? sender, DownUpEventArgs e)
    {
        // Touch coordinates are multiplied by the DPI factor to reach the canvas pixels in which
        // the title rectangles were stored.
        var lScale = MauiProgram.ServiceProvider.GetService<IPlatformSpecific>().GetDPIMultiplicator();
        Point2DF lPoint = new Point2DF((float)(e.Touches[0].X * lScale), (float)(e.Touches[0].Y * lScale));

        if (_WaveHeightTitleRect.Contains(lPoint))
        {
            // Toggles the energy box, saves the preferences, redraws, and flags the coming tap to
            // be ignored by StackLayout_Tapped.
            Magma.Preferences.OptionDrawWaveEnergy = !Magma.Preferences.OptionDrawWaveEnergy;
            PreferencesDAL.WritePreferences(Magma.Preferences);
            HourByHourCanvasTop2.InvalidateSurface();
            e.Handled = true;
            _IgnoreNextTap = true;
        }

        if (_WavePeriodTitleRect.Contains(lPoint))
        {
            // Switches the period column between the arrow-only layout and the period, degrees and
            // small arrow layout. It is saved and redrawn the same way as the height toggle.
            Magma.Preferences.OptionNumericDirection = !Magma.Preferences.OptionNumericDirection;
            PreferencesDAL.WritePreferences(Magma.Preferences);
            HourByHourCanvasTop2.InvalidateSurface();
            e.Handled = true;
            _IgnoreNextTap = true;
        }
    }

    internal void OnHiding()
    {
    }
}
