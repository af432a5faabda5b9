/*
 * Option set for the surf meter, keyed by the string constants declared here, plus typed settings
 * for the hour range, site kind and bitmap labels. The public constructor copies each key of
 * another OptionSet with its Has value, and Default builds an empty set. SurferStyle and
 * MeldeTiaDesign read or write flags through the base OptionSet.
 */
using System;
using Obviria.Core;
using static Obviria.BusinessObjects.Evaluateur;

namespace Obviria.BusinessObjects
{
    public class SurfometerOptions : OptionSet
    {
        public enum SiteKinds { WebSite, App, Clouds }

        public static readonly string MELDETIA_DESIGN_COOL_PERIOD = "JeanDupontDesign_CoolPeriod";

        public static readonly string MELDETIA_DESIGN = "JeanDupontDesign";

        /// <summary>
        /// The same designer flag under the names the drawing layers and the app use.
        /// </summary>
        public static readonly string BRATAVAN_GALDETRA_DESIGN = MELDETIA_DESIGN;
        public static readonly string BRATAVAN_MARQUES_DESIGN = MELDETIA_DESIGN;
        public static readonly string VINCENT_MARQUES_DESIGN = MELDETIA_DESIGN;

        public static readonly string FIXED_WHITE_HOURS_BAR = "FixedWhiteHoursBar";


        public static readonly string NEW_WAVE_ARROWS = "WaveArrow2";
        public static readonly string NEW_ALGO = "Algo2";
        public static readonly string MULTI_MODELS = "MultiModel";

        public static readonly string RAW_SWELLS = "RawSwells";


        public static readonly string NIGHT = "Night";
        public static readonly string DEBUG = "Debug";
        public static readonly string POLAR_WIDGET = "PolarWidget";


        public static readonly string BIG_WAVE = "BigWave";

        public static readonly string _10D = "10D";
        public static readonly string _15D = "15D";


        public static readonly string _3DBefore = "3DayBefore";
        public static readonly string _1DayBefore = "1DayBefore";

        public HourMinMax MinMaxHours { get; set; }


        public SiteKinds Site { get; set; }

        public Boolean DisplayDateAndStarsInBitmap { get; set; }

        /// <summary>
        /// Used only by Default.
        /// </summary>
        private SurfometerOptions()
        {
        }

        public SurfometerOptions(OptionSet optionSet)
        {
            MinMaxHours = HourMinMax.Empty;
            // Each key becomes a flag set to whether the source has it. Site and
            // DisplayDateAndStarsInBitmap keep their type defaults, WebSite and false.
            foreach (String key in optionSet.Keys) Set(key, optionSet.Has(key));
        }

        public static SurfometerOptions Default()
        {
            return new SurfometerOptions()
            {
                DisplayDateAndStarsInBitmap = false
                , MinMaxHours = HourMinMax.Empty
            };
        }

        public EvaluateurStyle SurferStyle
        {
            // A checked BIG_WAVE flag selects the big-wave style; otherwise the style is Normal.
            get => GetCheckedAsBool(BIG_WAVE) ? EvaluateurStyle.BigWaveRider : EvaluateurStyle.Normal;
        }

        /// <summary>
        /// Reads and writes the MELDETIA_DESIGN key, which all three designer aliases share, so one
        /// toggle covers them all.
        /// </summary>
        public Boolean MeldeTiaDesign
        {
            get => GetCheckedAsBool(MELDETIA_DESIGN);
            set => Set(MELDETIA_DESIGN, value);
        }
    }
}
