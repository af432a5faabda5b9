/*
 * Draws a fading orange circle that grows from a map position, and supplies a bindable list of
 * surf spots for a map page. MapPageLayer runs a timed animation: StartAnim stores a position and
 * a duration and starts a stopwatch. Each ObsoletDraw call then derives the circle's radius and
 * transparency from the elapsed fraction, until the duration has passed. MapPageSpotListVM builds
 * a fresh list of MapPageSpotVM items from Magma each time Spots is read, and setting TypedText
 * tells listeners that Spots changed. MapPageSpotVM holds display values and derives its separator
 * opacity and favorite icon path from its flags.
 */
using System.ComponentModel;
using System.Diagnostics;
using GenDrawing;
using Obviria.Core;
using Obviria.CoreGeo;
using MELNERIO.Mobile.Business;

namespace Obviria.Maui.Views;

class MapPageLayer : GeoLayer, IGeoLayerObsoletDrawing
{
    /// <summary>
    /// Null when no animation is running; ObsoletDraw clears it once the duration has passed.
    /// </summary>
    Stopwatch _SW;
    LatLon _Position;
    TimeSpan _Duration;

    public void ObsoletDraw(IGeoCanvas canvas, global::GenDrawing.GenGraphics graphics)
    {
        // Before StartAnim is called, elapsed is null, so the comparison is false and nothing is
        // cleared or drawn.
        var elapsed = _SW?.Elapsed;
        var target = _Duration;
        if (elapsed > target)
        {
            _SW = null;
        }

        if (_SW != null)
        {
            var center = canvas.PosToPixel(_Position);
            var maxsize = Math.Max(canvas.CanvasSize.Width, canvas.CanvasSize.Height);
            // This is the fraction of the duration used, from 0 to 1; for example, 250 ms of a 1 s
            // duration on an 800x600 canvas gives progress 0.25 and radius 200.
            double progress = _SW.ElapsedMilliseconds / _Duration.TotalMilliseconds;
            double size = maxsize * progress;

            // Alpha falls from 127 at the start to 0 at the end; at progress 0.25 it is
            // 0.75/2*255, which is 95 after truncation.
            var col = GenColor.FromArgb((byte)((1 - progress) / 2 * 255), GenColor.Orange);
            graphics.FillCircle(center, (float)size, col);
        }
    }

    public void StartAnim(LatLon pos, TimeSpan duration)
    {
        // Calling this again restarts the animation, because the stopwatch, position and duration
        // are all overwritten.
        _SW = Stopwatch.StartNew();
        _Position = pos;
        _Duration = duration;
    }
}

public class MapPageSpotListVM : INotifyPropertyChanged
{
    string _TypedText = null;

    public event PropertyChangedEventHandler PropertyChanged;

    public string TypedText
    {
        get => this._TypedText;
        set
        {
            // Setting an equal value raises no notification.
            if (this._TypedText != value)
            {
                this._TypedText = value;
                RaiseProperyChanged();
            }
        }
    }

    /// <summary>
    /// Raises the change for Spots rather than TypedText, so bound views re-read the list that
    /// Spots rebuilds from the current text.
    /// </summary>
    public void RaiseProperyChanged()
    {
        if (this.PropertyChanged != null)
            this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.Spots)));
    }

    [Preserve]
    public List<MapPageSpotVM> Spots
    {
        get
        {
            // A new list is built on every read, so each notification yields new item objects.
            var spotsVM = new List<MapPageSpotVM>();
            // Empty or whitespace text shows only Magma.Favorites, each flagged as a favorite.
            if (string.IsNullOrWhiteSpace(_TypedText))
            {
                foreach (var spot in Magma.Favorites)
                {
                    var areSurfSpotsSameAsCity = spot.SpotAndCityNameAreSame;

                    // The conditional binds looser than ||, so when the spot and city names match
                    // or City is empty, only Country is shown; otherwise the text is "City,
                    // Country".
                    MapPageSpotVM nextspotvm = new MapPageSpotVM
                    {
                        IsFavorite = true,
                        Name = spot.Name,
                        CityAndCountry = areSurfSpotsSameAsCity || string.IsNullOrEmpty(spot.City) ? spot.Country : spot.City + ", " + spot.Country,
                        ShowSeparator = false,
                        SurfSpot = spot
                    };
                    spotsVM.Add(nextspotvm);
                }
            }
            else
            {
                // Matching is a case-insensitive substring test on Name, lowercased with the
                // current culture.
                var typedLower = _TypedText.ToLower();
                foreach (var spot in Magma.SurfSpotList.Where((spot) => spot.Name.ToLower().Contains(typedLower)).ToList())
                {
                    // Matches whose FID is below 40 are left out of the results.
                    if (spot.FID >= 40)
                    {
                        var areSurfSpotsSameAsCity = spot.SpotAndCityNameAreSame;
                        MapPageSpotVM nextspotvm = new MapPageSpotVM
                        {
                            IsFavorite = false,
                            Name = spot.Name,
                            CityAndCountry = areSurfSpotsSameAsCity || string.IsNullOrEmpty(spot.City) ? spot.Country : spot.City + ", " + spot.Country,
                            ShowSeparator = false,
                            SurfSpot = spot
                        };
                        
                        spotsVM.Add(nextspotvm);
                    }
                }

                // Flags results that are also favorites; each favorite is found with == on
                // SurfSpot, and favorites that are not in the results are skipped.
                foreach (var spot in Magma.Favorites)
                {
                    var spotvm = spotsVM.FirstOrDefault((iter) => iter.SurfSpot == spot);
                    if (spotvm != null) spotvm.IsFavorite = true;
                }
            }

            return spotsVM;
        }
    }
}

public class MapPageSpotVM
{
    public SurfSpot SurfSpot { get; set; }

    /// <summary>
    /// Name of the surfspot
    /// </summary>
    [Preserve]
    public string Name { get; set; }

    /// <summary>
    /// City and Country text as one string
    /// </summary>
    [Preserve]
    public string CityAndCountry { get; set; }

    /// <summary>
    /// FavoriteImagePath depends on this flag.
    /// </summary>
    [Preserve]
    public bool IsFavorite { get; set; }
    
    /// <summary>
    /// Show the separator
    /// </summary>
    [Preserve]
    public bool ShowSeparator { get; set; }

    /// <summary>
    /// Opacity value for separator
    /// </summary>
    [Preserve]
    public double SeparatorOpacity { get { return ShowSeparator ? 0.9 : 0.1; } }

    /// <summary>
    /// Get the image name of the favorite indicator, based on a bool favorite
    /// </summary>
    [Preserve]
    public string FavoriteImagePath
    {
        get
        {
            // Chooses between two embedded resource image paths according to IsFavorite.
            return IsFavorite ? "MELNERIO.Mobile.Business#MELNERIO.Mobile.Business.Assets.favoriteson-32.png" : "MELNERIO.Mobile.Business#MELNERIO.Mobile.Business.Assets.favoritesoff-32.png";
        }
    }
}
