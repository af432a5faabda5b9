/*
 * Holds the mobile client's shared static state: loaded zones and spots, favorite spots,
 * preferences, and platform and download settings. Catalogues load through HttpDownloader and the
 * JSON parser, from cache or from the network, and each load also replaces the old-to-new spot FID
 * mapping. UpdateFromInternet runs the network load, then loads favorites, then migrates the
 * startup spot and favorites through that mapping and saves them. CurrentSpot and the migration
 * read Preferences without a null check, so LoadPreferencesFromCacheAndIncrement must run first.
 * Consumers learn of changes through SpotsOrZonesListChanged and FavoritesChanged.
 */
using System;
using System.Linq;
using Obviria.Core;
using System.IO;
using Obviria.Core.Network;
using Obviria.CoreUnits;
using ReefExplorer;
using System.Collections.Generic;
using Obviria.Core.Data;
using System.Diagnostics;

namespace MELNERIO.Mobile.Business
{
    public enum Plateform { Undefined, Android, iOs, WWW, WIN}

    public static class Magma
    {
        #region Public events
        public static event Action SpotsOrZonesListChanged;
        public static event Action FavoritesChanged;
        #endregion

        #region Public properties
        public static SurfZoneList SurfZoneList { get; private set; }
        public static SurfSpotList SurfSpotList { get; private set; }
        public static List<SurfSpot> Favorites { get; private set; }
        public static Preferences Preferences { get; private set; }
        public static AdvertisingManager AdvertisingManager { get; private set; }
        /// <summary>
        /// Set by the app's start.
        /// </summary>
        public static ExperimentalFeatures ExperimentalFeatures { get; set; }
        #endregion

        #region Private fields
        private static Stopwatch _BootStopwatch = Stopwatch.StartNew();
        #endregion

        #region Public constants and properties
        public static bool IncludeWorldClass = false;
        public static string ObviriaRootUrl = "https://www.surfreport.example";
        public static Plateform Plateform = Plateform.Undefined;
        public static Booter Booter = new Booter();
        private static HttpDownloader _HttpDownloader;
        /// <summary>
        /// Created on first access, using LocalFilesAndFolders.TemporaryFolder as its working
        /// folder, and reused after that.
        /// </summary>
        public static HttpDownloader HttpDownloader
        {
            get
            {
                if (_HttpDownloader == null)
                    _HttpDownloader = new HttpDownloader(LocalFilesAndFolders.TemporaryFolder);
                return _HttpDownloader;
            }
        }
        #endregion

        #region Public data and properties
        /// <summary>
        /// True only after a load has set both lists; a failed cache load assigns null and makes it
        /// false again.
        /// </summary>
        public static bool AreSpotAndZoneLoaded { get { return SurfSpotList != null && SurfZoneList != null; } }
        /// <summary>
        /// Starts empty, so migration changes nothing until a catalogue has been loaded.
        /// </summary>
        private static Dictionary<int, int> MigrationSurfSpotMapping { get; set; } = new Dictionary<int, int>();
        #endregion

        #region BootDuration
        private static TimeSpan _BootDuration;
        public static TimeSpan BootDuration { get { return _BootDuration; } }
        #endregion
        #region CurrentSpot
        /// <summary>
        /// Falls back to a built-in Labenne spot when the preferred FID is not in SurfSpotList.
        /// Requires Preferences and SurfSpotList to be set.
        /// </summary>
        public static SurfSpot CurrentSpot
        {
            get
            {
                int currentSpotFID = Preferences.StartupSurfSpotFID_v22;
                var surfSpot = SurfSpotList.Get(currentSpotFID);
                if (surfSpot == null)
                    surfSpot = new SurfSpot() { FID = Obviria.BusinessObjects.SurfSpot.LABENNE_FID, Name = "Labenne", ShortName = "Labenne Short" };
                return surfSpot;
            }
        }
        #endregion

        #region Life cycle
        static Magma()
        {
            AdvertisingManager = new AdvertisingManager();
        }
        #endregion

        #region Public methods

        public static void SetPlateform(Plateform plateform)
        {
            Magma.Plateform = plateform;
        }

        public static bool LoadSpotsAndZonesFromCache()
        {
            using (new FunctionLogger("Magma.LoadSpotsAndZonesFromCache"))
            {
                // Uses the same URI, chosen by IncludeWorldClass, as
                // LoadSpotsAndZonesFromInternet.
                var zoneAndSpotUri = MELNERIOUrls.GetZoneAndSpotsUri(IncludeWorldClass);
                Stream stream = null;
                var cachedFile = HttpDownloader.GetFileFromCache(zoneAndSpotUri);
                // With no cached file the stream stays null. The parser then reports failure
                // through null outputs, so no exception reaches this method.
                if (cachedFile != null)
                    stream = cachedFile.Stream;
                SurfSpotList surfSpots;
                SurfZoneList surfZones;
                Dictionary<int,int> migrationMapping;
                MELNERIOXmlParser.ParseMELNERIOZoneAndZoneJSon(stream,out surfSpots, out surfZones,out migrationMapping);
                // Results are assigned even when null, so a cache miss clears any lists already
                // loaded.
                SurfZoneList = surfZones;
                SurfSpotList = surfSpots;
                MigrationSurfSpotMapping = migrationMapping;
            }
            return ((SurfZoneList != null) && (SurfSpotList != null));
        }

        public static bool LoadSpotsAndZonesFromInternet()
        {
            try
            {
                using (new FunctionLogger("Magma.LoadZonesAndSpotsFromInternet"))
                {
                    var zoneAndSpotUri = MELNERIOUrls.GetZoneAndSpotsUri(IncludeWorldClass);
                    var response = HttpDownloader.GetFile(zoneAndSpotUri, false, false);
                    Stream stream = null;
                    if (response != null)
                        stream = response.Stream;
                    if (stream == null)
                        throw new Exception("Failed to download Zones & spots from internet (stream is null)");
                    SurfZoneList surfZones = null;
                    SurfSpotList surfSpots = null;
                    Dictionary<int, int> migrationMapping;
                    MELNERIOXmlParser.ParseMELNERIOZoneAndZoneJSon(stream, out surfSpots, out surfZones, out migrationMapping);
                    Logger.Info(String.Format("LoadSpotsAndZonesFromInternet() : {0} spots found, {1} zones founds, steam size is {2} octets", surfSpots.Count, surfZones.Count,stream.Length));
                    // A failed parse returns before any assignment and keeps the lists already in
                    // memory, unlike the cache load.
                    if (surfSpots == null || surfZones == null || migrationMapping == null)
                        return false;
                    SurfZoneList = surfZones;
                    SurfSpotList = surfSpots;
                    MigrationSurfSpotMapping = migrationMapping;
                    // The event fires only after all three values have been replaced, so handlers
                    // see a matching set of zones, spots and mapping.
                    RaisSpotsOrZonesListChanged();
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Failed to download Zones & spots from internet", ex);
                return false;
            }
        }

        /// <summary>
        /// Each launch reads preferences, adds one to each of the three launch counters and writes
        /// them back at once.
        /// </summary>
        public static void LoadPreferencesFromCacheAndIncrement()
        {
            using (new FunctionLogger("Magma.LoadPreferencesFromCacheAndIncrement"))
            {
                Preferences = PreferencesDAL.ReadPreferences();
                Preferences.LaunchNumber++;
                Preferences.LaunchNumberV3++;
                Preferences.LaunchNumberV3Android2++;
                PreferencesDAL.WritePreferences(Preferences);
            }
        }

        /// <summary>
        /// Returns the result of the network load. Loading favorites and migrating still run after
        /// a failed download, against whatever lists are in memory. An exception from either step
        /// also makes the result false.
        /// </summary>
        public static bool UpdateFromInternet()
        {
            Logger.Info("PROUT!!");
            bool success = true;
            using (new FunctionLogger("Magma.UpdateFromInternet"))
            try
            {
                success = LoadSpotsAndZonesFromInternet(); //(1) zones & spots
                LoadFavoritesFromCache();
                MigrateSurfSpotToNewVersionIfNecessary(); // doit apres avoir chargé les favoris et travaillé avec les zones spot.
            }
            catch (Exception ex)
            {
                success =false;
                Logger.Error(ex, "UpdateFromInternet");
            }
            return success;
        }

        /// <summary>
        /// The delegate is copied before the null test so the copy that is tested is the one
        /// invoked. Handler exceptions are swallowed, and a throwing handler stops the handlers
        /// after it.
        /// </summary>
        public static void RaisSpotsOrZonesListChanged()
        {
            try
            {
                var ev = SpotsOrZonesListChanged;
                if (ev != null)
                    ev();
            }
            catch { }
        }
        public static void RaiseFavoritesChanged()
        {
            try
            {
                var ev = FavoritesChanged;
                if (ev != null)
                    ev();
            }
            catch { }
        }

        /// <summary>
        /// Order matters: the startup spot is remapped before it is checked against SurfSpotList,
        /// so a renumbered spot survives. With mapping 12→40 and spot 40 present, startup FID 12
        /// becomes 40 and is kept; if 40 is missing, the startup spot is reset.
        /// </summary>
        public static void MigrateSurfSpotToNewVersionIfNecessary()
        {
            bool preferencesModified = false;
            using (new FunctionLogger("Magma.MigrateSurfSpotToNewVersionIfNecessary"))
            {
                {
                    // 1. migrate preference spot
                    int value;
                    if (Preferences.IsStartupSurfSpotDefined)
                    {
                        if (MigrationSurfSpotMapping.TryGetValue(Preferences.StartupSurfSpotFID_v22, out value))
                        {
                            Preferences.StartupSurfSpotFID_v22 = value;
                            preferencesModified = true;
                        }
                    }
                    // 2. check preferences values are still valid
                    var surfSpot = (Preferences.IsStartupSurfSpotDefined == true) ? SurfSpotList.Get(Preferences.StartupSurfSpotFID_v22) : null;
                    // The reset also applies to a startup spot that was never remapped but has
                    // left the list. It also runs when no startup spot is defined, which still
                    // triggers a write.
                    if (surfSpot == null)
                    {
                        Preferences.StartupSurfSpotIsFavorite_v22 = false;// entre temps, ce surfspot a peut etre disparu de la liste.
                        Preferences.ResetStartupSurfSpot();
                        preferencesModified = true;
                    }
                    if (preferencesModified == true)
                        PreferencesDAL.WritePreferences(Preferences);

                    bool favoritesModified = false;
                    // 3. migrate favorites
                    try
                    {
                        if (Favorites != null && MigrationSurfSpotMapping != null && SurfSpotList != null)
                        {
                            var preferredSpotsToDelete = new List<SurfSpot>();
                            // Mapped favorites are replaced in place. Those whose new FID is
                            // missing are collected and removed after the loop, so the indexed
                            // loop does not skip entries.
                            for (int n = 0; n < Favorites.Count; ++n)
                            {
                                var favorite = Favorites[n];
                                int newFid;
                                if (MigrationSurfSpotMapping.TryGetValue(favorite.FID, out newFid))
                                {
                                    var migratedSpot = SurfSpotList.Get(newFid);
                                    if (migratedSpot == null) // entre temps, ce surfspot à disparu de la liste.
                                        preferredSpotsToDelete.Add(favorite);
                                    else
                                        Favorites[n] = migratedSpot;
                                    favoritesModified = true;
                                }
                            }

                            foreach (var spotToDelete in preferredSpotsToDelete)
                            {
                                Favorites.Remove(spotToDelete);
                                favoritesModified = true;
                            }
                        }
                    }
                    catch
                    {
                        // Any failure during favorite migration replaces the favorites with an
                        // empty list, and that empty list is then written to storage.
                        Favorites = new List<SurfSpot>();
                        favoritesModified = true;
                    }
                    if (favoritesModified == true)
                        FavoriteSpotsDAL.WriteFavorites(Favorites);
            }
            }
        }

        public static void WriteFavorites()
        {
            FavoriteSpotsDAL.WriteFavorites(Favorites);
        }

        /// <summary>
        /// Reads from storage only when no list is in memory, so repeated calls keep changes made
        /// in memory.
        /// </summary>
        public static void LoadFavoritesFromCache()
        {
            using (new FunctionLogger("Magma.LoadFavoritesAndAddDefaultIfNoOne"))
            {
                if (Favorites == null)
                    Favorites = FavoriteSpotsDAL.ReadFavoriteSpots();
            }
        }

        /// <summary>
        /// Requires both lists to be loaded. If no favorites list exists yet, it seeds one with the
        /// Landes zone's default spot, or leaves it empty if that zone or spot is missing. An
        /// existing list, even an empty one, is left alone, and nothing is written to storage.
        /// </summary>
        public static void SetDefaultFavoriteIfNecessary()
        {
            if (SurfZoneList == null || SurfSpotList == null)
                throw new Exception("La liste de spots&zones doit être remplie pour mettre un favori par défaut.");
            if (Favorites == null)
            {
                SurfSpot defaultSpot = null;
                var landesZone = SurfZoneList.Where((SurfZone sz) => { return sz.FID == Obviria.BusinessObjects.SurfZone.Landes; }).FirstOrDefault();
                if (landesZone != null)
                    defaultSpot = SurfSpotList.Where((SurfSpot ss) => { return ss.FID == landesZone.DefaultSurfSpotFID; }).FirstOrDefault();
                Favorites = new List<SurfSpot>();
                if (defaultSpot != null)
                    Favorites.Add(defaultSpot);
            }
        }
        #endregion
    }
}
