/*
 * Saves the favourite spots as XML attributes and reads them back into SurfSpot objects.
 * WriteFavorites builds the whole Favorites document and overwrites the file; ReadFavoriteSpots
 * loads it and rebuilds one spot per Spot element, so both must use the same attribute names. Null
 * strings are written as empty text, so they read back as empty strings, not null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obviria.Core;
using Obviria.Core.Data;
using ReefExplorer;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// Keeps the favourite spots in MELNERIO_Favorites.xml in the temporary folder, one Spot
    /// element each.
    /// </summary>
    public static class FavoriteSpotsDAL
    {
        /// <summary>
        /// Evaluated on each use, so it follows the temporary folder's current value.
        /// </summary>
        static string FilePath => Path.Combine(LocalFilesAndFolders.TemporaryFolder, "MELNERIO_Favorites.xml");

        /// <summary>
        /// The saved favourites; null when none were ever saved or the file can't be read.
        /// </summary>
        public static List<SurfSpot> ReadFavoriteSpots()
        {
            try
            {
                // No file yet returns null without logging anything.
                if (!File.Exists(FilePath))
                    return null;
                // The int, double and bool casts throw when their attribute is absent or can't be
                // parsed, and ToList runs them inside the try, so one bad Spot element makes the
                // whole read null rather than a partial list.
                return XDocument.Load(FilePath).Root.Elements("Spot").Select(e => new SurfSpot()
                {
                    FID = (int)e.Attribute("FID"),
                    Name = (string)e.Attribute("Name"),
                    ShortName = (string)e.Attribute("ShortName"),
                    ZoneFid = (int)e.Attribute("ZoneFid"),
                    City = (string)e.Attribute("City"),
                    Region = (string)e.Attribute("Region"),
                    Country = (string)e.Attribute("Country"),
                    Position = new LatLon((double)e.Attribute("Latitude"), (double)e.Attribute("Longitude")),
                    OffshoreWindDirection = Angle.FromDeg((double)e.Attribute("OffshoreWindDirection")),
                    TimeZoneIana = (string)e.Attribute("TimeZoneIana"),
                    TimeZoneId = (string)e.Attribute("TimeZoneId"),
                    SpotAndCityNameAreSame = (bool)e.Attribute("SpotAndCityNameAreSame"),
                }).ToList();
            }
            catch (Exception ex)
            {
                MobileLogger.LogError("FavoriteSpotsDAL.ReadFavoriteSpots " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Overwrites the file with the given list; an empty list writes an empty Favorites
        /// element, which reads back as an empty list, not null.
        /// </summary>
        public static void WriteFavorites(List<SurfSpot> favorites)
        {
            // Numbers and bools are written in XML's culture-independent form, the same form the
            // casts in ReadFavoriteSpots parse back.
            new XElement("Favorites", favorites.Select(spot => new XElement("Spot",
                new XAttribute("FID", spot.FID),
                new XAttribute("Name", spot.Name ?? ""),
                new XAttribute("ShortName", spot.ShortName ?? ""),
                new XAttribute("ZoneFid", spot.ZoneFid),
                new XAttribute("City", spot.City ?? ""),
                new XAttribute("Region", spot.Region ?? ""),
                new XAttribute("Country", spot.Country ?? ""),
                new XAttribute("Latitude", spot.Position.Latitude),
                new XAttribute("Longitude", spot.Position.Longitude),
                new XAttribute("OffshoreWindDirection", spot.OffshoreWindDirection.Degree),
                new XAttribute("TimeZoneIana", spot.TimeZoneIana ?? ""),
                new XAttribute("TimeZoneId", spot.TimeZoneId ?? ""),
                new XAttribute("SpotAndCityNameAreSame", spot.SpotAndCityNameAreSame)))).Save(FilePath);
        }
    }
}
