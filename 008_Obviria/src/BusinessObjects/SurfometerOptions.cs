/*
 * Display options for the surfometer built on OptionSet: static readonly key names, plus an hour
 * range, a site kind and a flag for drawing the date and stars in the bitmap.
 */
using Obviria.Core;
using System.Diagnostics;

namespace Obviria.BusinessObjects
{
    public class SurfometerOptions : OptionSet
    {

        #region options

        public static readonly string BRATAVAN_GALDETRA_DESIGN_COOL_PERIOD = "BratavanGaldetraDesign_CoolPeriod";
        public static readonly string BRATAVAN_GALDETRA_DESIGN = "BratavanGaldetraDesign";
        public static readonly string FIXED_WHITE_HOURS_BAR = "FixedWhiteHoursBar";
        public static readonly string NEW_WAVE_ARROWS = "WaveArrow2";
        public static readonly string NEW_ALGO = "Algo2";
        public static readonly string MULTI_MODELS = "MultiModel";
        public static readonly string RAW_SWELLS = "RawSwells";
        public static readonly string NIGHT = "Night";
        public static readonly string DEBUG = "Debug";
        public static readonly string POLAR_WIDGET = "PolarWidget";
        public enum SiteKinds
        {
            WebSite,
            App,
        }

        #endregion options


        #region Propriétés

        public HourMinMax MinMaxHours { get; set; }
        
        public SiteKinds Site { get; set; }


        public bool DisplayDateAndStarsInBitmap { get; set; }

        #endregion Propriétés



        #region ctor


        /// <summary>
        /// Private, so code outside the class gets instances through Default().
        /// </summary>
        private SurfometerOptions() { }

        public static SurfometerOptions Default()
        {
            // Site is not set here, so it stays WebSite, the enum's first and zero value.
            return new SurfometerOptions()
            {
                DisplayDateAndStarsInBitmap = false,
                MinMaxHours = HourMinMax.Empty,
            };
        }
        #endregion ctor

    }
}
