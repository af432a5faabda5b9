/*
 * Builds the table view of swell and weather forecasts for a spot. WAWTableViewModel holds the
 * days, each WAWDay holds hourly WAWItem records, and WAWItemViewModel turns one item into display
 * strings, angles and colors. Items keep UTC dates, and the table's TimeZoneShift is added only
 * when an hour is formatted. For that reason each day must receive its table through
 * SetTableToAllDays before WawItemViewModels is read. The table also turns days with stars into
 * French alert messages, flattens its items back into a SurfSpotData, and round-trips through
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;
using Obviria.BusinessObjects;
using System.Security.Cryptography;
using System.IO.Compression;
using System.IO;
using ReefExplorer;
using System.Globalization;
using Obviria.GenDrawing;
using GenDrawing;

namespace Obviria.WidgetModels
{
	[Obviria.Core.Preserve(AllMembers = true)]
	public class WAWItemViewModel
    {
        /// <summary>
        /// WAWItem is a struct, so this field is a copy taken at construction, and later changes to
        /// the day's list do not show here.
        /// </summary>
        private WAWItem _Item;
        private WAWTableViewModel _WawVM;

        public WAWItemViewModel(WAWItem item, WAWTableViewModel wawVM)
        {
            _Item = item;
            _WawVM = wawVM;
        }
        public WAWItem GetItem()
        {
            return _Item;
        }

        public string Hour
        {
            get
            {
                // Shifts the UTC date into the spot's local time before formatting. A null _WawVM
                // throws here, so the table must be set first.
                return Obviria.Core.DateTimeFormatter.FormatteForHuman(_Item.Date + this._WawVM.TimeZoneShift, true, false);
            }
        }
        public bool IsCurrentHour
        {
            // Compared in UTC, so the current hour is matched whatever TimeZoneShift is.
            get { return this._Item.Date.Date == DateTime.UtcNow.Date && this._Item.Date.Hour == DateTime.UtcNow.Hour; }
        }
        /// <summary>
        /// In meters
        /// </summary>
        public string HsHeight
        {
            get
            {
                // The cast to object skips any overloaded == on the swell type and tests the
                // reference only. The same pattern recurs below.
                if ((object)this._Item.Swell == null)
                    return "-";
                return $"{this._Item.Swell.Hs:0.0}";
            }
        }
        /// <summary>
        /// In kiloJoules
        /// </summary>
        public string HsEnergy
        {
            get
            {
                if ((object)this._Item.Swell == null)
                    return "-";
                return $"{this._Item.Swell.HsEnergy:0.}";
            }
        }
        /// <summary>
        /// In degrees
        /// </summary>
        public float HsDir
        {
            get
            {
                if ((object)this._Item.Swell == null)
                    return 0.0f;
                // Adds a half turn to the swell direction, e.g. 90 becomes 270, wrapped into 0..360.
                return (180.0f + this._Item.Swell.Dir) % 360.0f;
            }
        }
        /// <summary>
        /// In seconds
        /// </summary>
        public string HsPeriod
        {
            get
            {
                if ((object)this._Item.Swell == null)
                    return "-";
                return $"{this._Item.Swell.Tp:0.0}";
            }
        }
        /// <summary>
        /// In kmh
        /// </summary>
        public string WindSpeed
        {
            get
            {
                if ((object)this._Item.Weather == null)
                    return "-";
                return $"{this._Item.Weather.WindSpeed.SpeedKmH:0.0}";
            }
        }
        public Speed GetWindSpeed()
        {
            if ((object)this._Item.Weather == null)
                return Speed.Empty;
            return this._Item.Weather.WindSpeed;
        }

        /// <summary>
        /// In degrees
        /// </summary>
        public float WindDir
        {
            get
            {
                if ((object)this._Item.Weather == null)
                    return 0.0f;
                return (float)this._Item.Weather.WindDir.Degree360;
            }
        }

        public string DaColor
        {
            get
            {
                // Tints the current hour's row. Every other row gets a fully transparent color.
                if (this.IsCurrentHour)
                    return "#AFA";
                return "#0000";
            }
        }

        /// <summary>
        /// Maps swell height onto the palette over 0 to 8 m, clamped at the top: 4 m gives 0.5 and
        /// 10 m gives 1. The tuple is filled out of name order, so A holds green, R blue, G alpha
        /// and B red. Only the string field is a ready color.
        /// </summary>
        public static (byte A, byte R, byte G, byte B, string HexColor) GetSwellColor(SwellDefinition swellDef)
        {
            Palette p = PalettesManager.GetColors(PaletteKind.Jaune_Rouge_Noir);
            float val0to1 = swellDef.Height / 8.0f;
            if (val0to1 > 1.0f) val0to1 = 1.0f;

            byte red, green, blue, alpha;
            p.GetColor(val0to1, out red, out green, out blue, out alpha);
            GenColor gc = GenColor.FromArgb(red, green, blue, alpha);
            string c = gc.HexColor;
            return (green, blue, alpha, red, c);
        }

        public string Swell1Color
        {
            get
            {
                if ((object)this._Item.Swell == null)
                    return "#0000";
                return this.Swell1GenColor.Hex3Color;
            }
        }
        public GenColor Swell1GenColor
        {
            get
            {
                if ((object)this._Item.Swell == null)
                    return GenColor.Transparent;
                else
                {
                    // Only the first sub-swell, index 0, drives the color.
                    var varcol = WAWItemViewModel.GetSwellColor(this._Item.Swell.GetSwell(0));

                    // Passing B, A, R, G gives red, green, blue, alpha, the same order
                    // GetSwellColor hands to FromArgb, so the channels end up back in place.
                    return GenColor.FromArgb(varcol.B, varcol.A, varcol.R, varcol.G);
                }
            }
        }
    }

    [System.Diagnostics.DebuggerDisplay("{ToDebugString()}")]
    [Obviria.Core.Preserve(AllMembers = true)]
    public class WAWDay
    {
        [Obviria.Core.MelnerioJSonIgnore]
        public SuperDate DayDate;

        public string Comment{get;set;}

        public WAWDay()
        {
        }
        /// <summary>
        /// Splits Comment into its non-empty lines. The first line becomes the title, and the rest,
        /// joined with Environment.NewLine, become the description. For "Big swell\n\nOffshore\nGo
        /// early" that gives "Big swell", and "Offshore" plus a newline plus "Go early". A single
        /// line gives a null description, and no lines give a null title. A null Comment makes
        /// StringReader throw.
        /// </summary>
        public (string Title, string Description) TitleAndDescription
        {
            get
            {
                List<string> sLines = new List<string>();
                using (StringReader reader = new StringReader(Comment))
                {
                    string line = string.Empty;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(line))
                            sLines.Add(line);
                    }
                }
                string ? sFirtsLine = sLines.FirstOrDefault();
                string ? sRemainingLines = null;
                if (sLines.Count > 1)
                {
                    sRemainingLines = sLines[1];
                    for( int i= 2;i < sLines.Count;i++)
                    {
                        sRemainingLines +=  Environment.NewLine +  sLines[i];
                    }
                }

                return(sFirtsLine, sRemainingLines);
            }
        }
        /// <summary>
        /// Title and Description each parse Comment again on every read.
        /// </summary>
        public string Title
        {
            get
            {
                return TitleAndDescription.Title;
            }
        }
        public string Description
        {
            get { return TitleAndDescription.Description; }
        }

        public List<WAWItem> Items;

        public int NbStars;
        
        private WAWTableViewModel _TableViewModel;

        public void SetTableViewModel(WAWTableViewModel tableViewModel)
        {
            _TableViewModel = tableViewModel;
        }

        public List<WAWItemViewModel> WawItemViewModels
        {
            get
            {
                // Builds new wrappers on every read. They share this day's table reference, which
                // stays null until SetTableViewModel has been called.
                return Items.Select(item => new WAWItemViewModel(item, this._TableViewModel)).ToList();

            }
        }

        public string GetDayName(SuperTimeZone tzi)
        {
            // Counts days from this day to today at the spot: positive for past days, negative for
            // future ones.
            var nbDays = (SuperDate.FromNow(tzi).LocalMidnight.UtcDate - this.DayDate.LocalMidnight.UtcDate).Days;

            return GetDayName(nbDays, this.DayDate);
        }
        /// <summary>
        /// Adds a relative French prefix only for nbDays 1, 0, -1 and -2, then appends the French
        /// weekday and day of month. For example, nbDays -1 for a Saturday the 14th gives "Demain
        /// samedi 14". Any other offset gets only the weekday and day.
        /// </summary>
        public static string GetDayName(int nbDays, SuperDate dayDate)
        {
            string Name_ = "";
           

            if (nbDays == 0)
                Name_ = ("Aujourd'hui ");
            else if (nbDays == -1)
                Name_ = ("Demain ");
            else if (nbDays == -2)
                Name_ = ("Après demain ");
            else if (nbDays == 1)
                Name_ = ("Hier ");

            
            Name_ += dayDate.LocalDate.ToString("dddd", new CultureInfo("fr-FR")) + " " + dayDate.LocalDate.Day.ToString();
            return Name_;
        }
		public string ToDebugString()
		{
			var date = this.DayDate == null ? "No date" : this.DayDate.ToDebugString();
			// When Items is null the count prints as an empty string instead of throwing.
			return $"{date}, {Items?.Count} items, {NbStars} stars, {Comment}";
		}

    }

    [Obviria.Core.Preserve(AllMembers = true)]
    public struct WAWItem
    {
        public DateTime Date { get; set; } //in utc, so that you can display it inside each local time zone

        public WeatherItem Weather { get; set; }
        public SwellItem Swell { get; set; }

        public int WeatherDataModelFID{ get; set; }
        public global::GenDrawing.GenColor WindColor{get; set;}    
        public int WindBeaufort { get; set; }  
    }
    
	[Obviria.Core.Preserve(AllMembers = true)]
	public class WAWTableViewModel
	{
        public MiniSurfSpot Spot; //without any data, just the name and the id and the coordinates

        public WAWDay? DisplayOnlyThisDay{get;set;} //if null, it will display everything
        
        public List<WAWDay> _WAWDays;

        public List<WAWDay> WAWDays
        {
            get { return _WAWDays; }
        }

        public int FetchingDurationMs; //in milliseconds, how long it took to fetch the data

        public List<int> swellModels;
        public List<int> WeatherModels;

        public System.TimeSpan TimeZoneShift;
        
        public int NumberOfSubSwells = 3;
        
        public Obviria.BusinessObjects.Evaluateur.EvaluateurStyle Style;

        public List<ValueTuple<int, long, long>> ModelsRuns; // if not empty, will give the runs of the models. for example: pair of IDs with a pair of ints which is a date (start) a date (end)

        public WAWTableViewModel(List<WAWDay> wawDays)
        {
            _WAWDays = wawDays;
        }

        
        public List<ValueTuple<string, WAWDay>> GetDaysInAlert()
        {
            // Only days with at least one star can raise an alert.
            var AllAlerts_ = WAWDays.Where(x => x.NbStars >= 1).ToList();
            List<ValueTuple<string, WAWDay>> varalerts = new List<ValueTuple<string, WAWDay>>();
            foreach (var itrAlerts_ in AllAlerts_)
            {
                string message = "";


                SuperDate nowAtSpot = SuperDate.FromNow(itrAlerts_.DayDate.TimeZone); // Which is local time to the spot

                // Counts forward from today at the spot, the opposite sign of what GetDayName
                // expects, hence the negation on the next line.
                int diffDays = (itrAlerts_.DayDate.LocalMidnight.UtcDate - nowAtSpot.LocalMidnight.UtcDate).Days;

                var dayName = WAWDay.GetDayName(-diffDays, itrAlerts_.DayDate);

                // The wording depends on how far ahead the day is and on its stars, and closer
                // days reach stronger wording with fewer stars. Example: three days ahead with two
                // stars gives "Alerte Rouge pour " and the day name. Past days and days more than
                // nine ahead keep an empty message and are skipped.
                switch (diffDays)
                {
                    case 0:
                    case 1:
                        if (itrAlerts_.NbStars == 1)
                            message = "Alerte Rouge pour "+dayName;
                        else
                            message = "Alerte Ecarlate pour " + dayName;
                        break;
                    case 2:
                        if (itrAlerts_.NbStars < 3)
                            message = "Alerte pour " + dayName;
                        else
                            message = "Alerte Ecarlate pour " + dayName;
                        break;
                    case 3:
                        if (itrAlerts_.NbStars == 1)
                            message = "Alerte pour " + dayName;
                        else
                            message = "Alerte Rouge pour " + dayName;
                        break;
                    case 4:
                        if (itrAlerts_.NbStars < 3)
                            message = "Alerte pour " + dayName;
                        else
                            message = "Alerte Rouge pour " + dayName;
                        break;
                    case 5:
                    case 6:
                        message = "Alerte pour " + dayName;
                        break;
                    case 7:
                    case 8:
                    case 9:
                        if (itrAlerts_.NbStars > 0)
                            message = "Alerte à confirmer pour " + dayName;
                        break;
                }

                if (!string.IsNullOrEmpty(message))
                    varalerts.Add(new ValueTuple<string, WAWDay>(message, itrAlerts_));
            }
            return varalerts;
        }

        /// <summary>
        /// Concatenates the items in day order, and within each day in that day's own order. A day
        /// with null Items throws here.
        /// </summary>
        public List<WAWItem> GetFlatItems()
        {
            List<WAWItem> items = new List<WAWItem>();

            foreach (var day in this.WAWDays)
            {
                foreach (var item in day.Items)
                {
                    items.Add(item);
                }
            }
            return items;
        }
        /// <summary>
        /// Packs all non-null weather items into one weather flow and all non-null swell items into
        /// one swell model, both built with -1 as their first argument, and pairs them with Spot.
        /// </summary>
        public SurfSpotData ToSurfSpotData()
        {
            var varitems = this.GetFlatItems();

            WeatherItemFlow varweatherdata = new WeatherItemFlow(-1);
            foreach(var x in varitems)
                if ((object)x.Weather != null)
                    varweatherdata.Add(x.Weather);
            
            MultiWeatherItemFlow varmultiweather = new MultiWeatherItemFlow();
            varmultiweather.Add(varweatherdata);
            Swell varSwellModel = new Swell(-1, Swell.SwellType.Filtered, 0);
            foreach (var x in varitems)
                if ((object)x.Swell != null)
                    varSwellModel.Add(x.Swell);
            SwellList varswell = new SwellList();
            varswell.Add(varSwellModel);

            return new SurfSpotData(this.Spot, varmultiweather, varswell);
        }

        //this return an ascii representation of the cloud cover
        public static string FormatteCloud(float percent)
        {
            // Thresholds are lower bounds in steps of 20: 45 % gives "xx", 80 % or more gives
            // "xxxx", and anything below 20 gives an empty string.
            string ret = "";
            if (percent < 20)
            {
                ret = "";
            }
            else if (percent < 40)
            {
                ret = "x";
            }
            else if (percent < 60)
            {
                ret = "xx";
            }
            else if (percent < 80)
            {
                ret = "xxx";
            }
            else
            {
                ret = "xxxx";
            }
            return ret;

        }
        public static string CloudCoverToColor(float percent)
        {
            string ret = "";
            // These bands use inclusive upper bounds, so 40 is still the lightest gray. Anything
            // above 100, and NaN, which fails every comparison, gets "#FFFFFF00".
            if (percent <= 40)
            {
                ret = "#F4F4F4";
            }
            else if (percent <= 60)
            {
                ret = "#E5E5E5";
            }
            else if (percent <= 85)
            {
                ret = "#C5C4C4";
            }
            else if (percent <= 99)
            {
                ret = "#9E9E9E";
            }
            else if (percent <= 100)
            {
                ret = "#7A7A7A";
            }
            else
            {
                ret = "#FFFFFF00";
            }
            return ret;
        }
        /// <summary>
        /// Any failure, malformed JSON included, returns null without logging, while ToJSon logs
        /// its error.
        /// </summary>
        public static WAWTableViewModel FromJSon(string json)
        {
            try
            {
                return Obviria.Core.ObviriaJSonSerializer.Deserialize<WAWTableViewModel>(json);
            }
            catch
            {
                return null;
            }
        }
        public string ToJSon()
        {
            try
            {
                return Obviria.Core.ObviriaJSonSerializer.Serialize<WAWTableViewModel>(this);
            }
            catch (Exception ex)
            {
                Obviria.Core.Data.Logger.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Must run after the days are built or deserialized, because Hour in each item view model
        /// reads TimeZoneShift through this reference.
        /// </summary>
        public void SetTableToAllDays()
        {
            foreach (var x in WAWDays)
            { x.SetTableViewModel(this); }
        }

    }
}
