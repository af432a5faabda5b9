/*
 * Supplies surf spots and zones to the app from one downloaded JSON document, serving both
 * ISurfSpotDAL and ISurfZoneDAL. Load first fills the lists synchronously from the HTTP cache,
 * then refreshes them from the network on a background task and raises Changed there. Parsed
 * records are converted to business objects, with each spot linked to its zone by FID. The lists
 * are swapped in whole, so readers keep a complete earlier list until the swap. Lookups are linear
 * first-match searches that return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;

namespace MELNERIO.Mobile.Business
{
    public class SurfSpotDalMobile : Obviria.DAL.ISurfSpotDAL, ISurfZoneDAL
    {
        /// <summary>
        /// Raised on the background task thread, not the caller's thread, and raised even when the
        /// download yields no stream.
        /// </summary>
        public event Action Changed;

        List<Obviria.BusinessObjects.SurfSpot> _Spots;
        List<Obviria.BusinessObjects.SurfZone> _Zones;

        public SurfSpotDalMobile()
        {
            _Spots = new List<Obviria.BusinessObjects.SurfSpot>();
            _Zones = new List<Obviria.BusinessObjects.SurfZone>();
        }

        public void Load()
        {
            // Runs on the calling thread, so the lists are usable on return when a cached copy
            // exists; with no cache they stay as before (empty on first use).
            LoadSpotsAndZones(true);

            Task.Factory.StartNew(() =>
            {
                LoadSpotsAndZones(false);

                Changed?.Invoke();
            });
        }

        /// <summary>
        /// Mapping returned by the parser alongside the spots and zones; it is replaced on each
        /// successful load.
        /// </summary>
        Dictionary<int, int> _MigrationSurfSpotMapping;

        public void LoadSpotsAndZones(bool fromCache)
        {
            using (new FunctionLogger("Magma.LoadSpotsAndZonesFromCache"))
            {
                var uri = MELNERIOUrls.GetZoneAndSpotsUri(Magma.IncludeWorldClass);

                Stream stream = null;
                if(fromCache)
                {
                    stream = Magma.HttpDownloader.GetFileFromCache(uri)?.Stream;
                }
                else
                {
                    stream = Magma.HttpDownloader.GetFile(uri, false, false)?.Stream;
                }
                // A missing cache entry or a failed download leaves every list and the mapping
                // untouched.
                if (stream != null)
                {
                    SurfZoneList zones;
                    SurfSpotList spots;
                    Dictionary<int, int> migrationSurfSpotMapping;
                    MELNERIOXmlParser.ParseMELNERIOZoneAndZoneJSon(stream, out spots, out zones, out migrationSurfSpotMapping);

                    var bigZones = new List<Obviria.BusinessObjects.SurfZone>();
                    var bigSpots = new List<Obviria.BusinessObjects.SurfSpot>();

                    // Zones are built first, because each spot looks up its zone among them.
                    foreach (var zone in zones)
                    {
                        bigZones.Add(new Obviria.BusinessObjects.SurfZone()
                        {
                            FID = zone.FID,
                            Name = zone.Name,
                            DefaultSurfSpotFID = zone.DefaultSurfSpotFID
                        });
                    }

                    foreach (var spot in spots)
                    {
                        // SurfZone is null when no parsed zone has the spot's ZoneFid; the lookup
                        // scans bigZones once per spot.
                        bigSpots.Add(new Obviria.BusinessObjects.SurfSpot()
                        {
                            FID = spot.FID,
                            SurfZone = bigZones.Where(zone => zone.FID == spot.ZoneFid).FirstOrDefault(),
                            SpotName = spot.Name,
                            ShortZoneName = spot.ShortName,
                            CityName = spot.City,
                            Country = spot.Country,
                            CityRegion = spot.Region,
                            OffshoreWindFromWhichBlowing = spot.OffshoreWindDirection,
                            Position = spot.Position,
                            TimeZoneIana = spot.TimeZoneIana,
                            TimeZoneWindows = spot.TimeZoneId,
                        });
                    }
                    // Both lists are replaced by new instances rather than edited, so an
                    // enumeration over an old list is not disturbed.
                    _Zones = bigZones;
                    _Spots = bigSpots;

                    _MigrationSurfSpotMapping = migrationSurfSpotMapping;
                }
            }
        }

        public List<Obviria.BusinessObjects.SurfSpot> All
        {
            get { return _Spots; }
        }

        List<Obviria.BusinessObjects.SurfZone> ISurfZoneDAL.All => _Zones;

        /// <summary>
        /// The default spot of the Landes zone (FID 11), as the app's first favourite.
        /// </summary>
        public Obviria.BusinessObjects.SurfSpot DefaultSurfSpot => Get(GetSurfZone(Obviria.BusinessObjects.SurfZone.Landes)?.DefaultSurfSpotFID ?? -1);

        /// <summary>
        /// The app keeps no spot files.
        /// </summary>
        public string SpotDirectoryName => "";

        public Obviria.BusinessObjects.SurfSpot Get(int FID)
        {
            return _Spots.FirstOrDefault(spot => spot.FID == FID);
        }

        public Obviria.BusinessObjects.SurfSpot Get(string shortZoneName)
        {
            return _Spots.FirstOrDefault(spot => spot.ShortZoneName == shortZoneName);
        }

        /// <summary>
        /// shortZoneName is compared with the upper-cased short names.
        /// </summary>
        public Obviria.BusinessObjects.SurfSpot GetUppered(string shortZoneName)
        {
            // A spot with a null short name never matches a non-null argument; ToUpper uses the
            // current culture.
            return _Spots.FirstOrDefault(spot => spot.ShortZoneName?.ToUpper() == shortZoneName);
        }

        public Obviria.BusinessObjects.SurfZone GetSurfZone(int surfZoneFID)
        {
            return _Zones.FirstOrDefault(zone => zone.FID == surfZoneFID);
        }

    }
}
