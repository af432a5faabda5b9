/*
 * Holds the user's settings, launch counters, startup spot and last map view as plain public
 * get/set properties, the shape that the XmlSerializer in PreferencesDAL reads and writes. The
 * startup spot uses NO_STARTUP_SPOT as its unset marker. The map centre is stored as two doubles,
 * which GetMapPosition3D and SetMapPosition3D pack into and out of a LatLon.
 */
using Obviria.Core;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// The user's settings and counters, kept by PreferencesDAL between launches.
    /// </summary>
    public class Preferences
    {
        /// <summary>
        /// StartupSurfSpotFID_v22 when no spot was chosen yet.
        /// </summary>
        public const int NO_STARTUP_SPOT = -1;

        #region Launch counters
        public int LaunchNumber { get; set; }
        public int LaunchNumberV3 { get; set; }
        public int LaunchNumberV3Android2 { get; set; }
        #endregion

        #region Startup spot
        /// <summary>
        /// The last spot opened, -666 for the map.
        /// </summary>
        public int StartupSurfSpotFID_v22 { get; set; } = NO_STARTUP_SPOT;
        public bool StartupSurfSpotIsFavorite_v22 { get; set; }
        /// <summary>
        /// True once any spot was saved, including the map's -666 value; only NO_STARTUP_SPOT
        /// counts as unset.
        /// </summary>
        public bool IsStartupSurfSpotDefined => StartupSurfSpotFID_v22 != NO_STARTUP_SPOT;

        public void ResetStartupSurfSpot()
        {
            // Only the FID is cleared; StartupSurfSpotIsFavorite_v22 keeps its last value.
            StartupSurfSpotFID_v22 = NO_STARTUP_SPOT;
        }
        #endregion

        #region Options
        public bool IsDebugLaunch { get; set; }
        public bool Onboarding_DarkPeriodPageShown2 { get; set; }
        public bool OptionDrawWaveEnergy { get; set; }
        public bool OptionNumericDirection { get; set; }
        public bool UseStaging { get; set; }
        public bool NewMapFeature { get; set; }
        public bool IncludeAll5980SpotsInMap { get; set; }
        #endregion

        #region Debug layers of the surfometer (all drawn by default)
        public bool DebugBlurLegend { get; set; }
        /// <summary>
        /// These true defaults apply to a new Preferences; elements missing from a saved file keep
        /// them when it is read back.
        /// </summary>
        public bool DebugLayerBackground { get; set; } = true;
        public bool DebugLayerBaselines { get; set; } = true;
        public bool DebugLayerClouds { get; set; } = true;
        public bool DebugLayerDayAndStars { get; set; } = true;
        public bool DebugLayerSun { get; set; } = true;
        public bool DebugLayerSwell { get; set; } = true;
        public bool DebugLayerTemperatures { get; set; } = true;
        public bool DebugLayerWind { get; set; } = true;
        public bool DebugLayerFPS { get; set; }
        public bool DebugLayerMomentumInformations { get; set; }
        #endregion

        #region Map position
        /// <summary>
        /// Starts at LatLon.Empty's coordinates, so GetMapPosition3D returns the empty centre until
        /// SetMapPosition3D stores one.
        /// </summary>
        public double MapLatitude { get; set; } = LatLon.Empty.Latitude;
        public double MapLongitude { get; set; } = LatLon.Empty.Longitude;
        public double MapLevel { get; set; }

        /// <summary>
        /// The map's centre and zoom level when it was left; the centre is empty until then.
        /// </summary>
        public (LatLon, double) GetMapPosition3D()
        {
            return (new LatLon(MapLatitude, MapLongitude), MapLevel);
        }

        /// <summary>
        /// Splits the centre into the two stored doubles and keeps the level as given.
        /// </summary>
        public void SetMapPosition3D(LatLon center, double level)
        {
            MapLatitude = center.Latitude;
            MapLongitude = center.Longitude;
            MapLevel = level;
        }
        #endregion
    }
}
