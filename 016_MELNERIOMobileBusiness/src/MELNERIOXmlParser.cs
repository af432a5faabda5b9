/*
 * Turns downloaded spot and zone catalogues, and per-spot day forecasts, into business objects.
 * ParseMELNERIOZoneAndZoneJSon reads the whole stream as text and deserializes it into the plain
 * JSon classes below. It then maps them into a SurfSpotList, a SurfZoneList and an old-to-new FID
 * dictionary. ParseMELNERIOZoneAndZoneXml and ParseMELNERIOSpotXml walk an XML stream with a
 * forward-only XmlReader. They collect child element values into locals and emit an object when
 * the enclosing Zone, Spot or Day element closes. Failures during parsing are caught and reported
 * as null results instead of exceptions.
 */
using System;
using System.IO;
using Obviria.CoreUnits;
using System.Xml;
using Obviria.Core;
using System.Collections.Generic;
using ReefExplorer;
using Obviria.Core.Data;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// Deserialization target for one spot. The parser copies each field onto a SurfSpot: SpotID
    /// becomes ShortName, and the two coordinate values and the wind degree value are converted
    /// into Position and OffshoreWindDirection.
    /// </summary>
    public class SurfSpotJSon
    {
        public int FID;
        public string Name;
        public string SpotID;
        public int ZoneFid;
        public string TimeZoneId;
        public string TimeZoneIana;
        public string City;
        public string Region;
        public string Country;
        public double LatituteDegree;
        public double LongitudeDegree;
        public double OffshoreWindDirectionDegree;
        public bool SpotAndCityNameAreSame;
    };

    /// <summary>
    /// Deserialization target for one zone, copied field by field onto a SurfZone.
    /// </summary>
    public class SurfZoneJSon
    {
        public int FID;
        public string Name;
        public string ImageUrl;
        public int DefaultSurfSpotFID;
    };
    /// <summary>
    /// One FID renumbering entry. The parser folds these into a dictionary keyed by OldFID, which
    /// Magma uses to rewrite the stored startup spot and favorites.
    /// </summary>
    public class SurfSpotMigrationMappingJSon
    {
        public int OldFID;
        public int NewFID;
    };

    /// <summary>
    /// Root of the JSON catalogue. The parser iterates all three lists without null checks, so a
    /// document that lacks any of them ends in the catch block with every output null.
    /// </summary>
    public class ZoneAndSpotDataJSon
    {
        public List<SurfZoneJSon> Zones;
        public List<SurfSpotJSon> Spots;
        public List<SurfSpotMigrationMappingJSon> MigrationMapping;
    }

    public static class MELNERIOXmlParser
    {
        public static void ParseMELNERIOZoneAndZoneJSon(Stream stream, out SurfSpotList spots, out SurfZoneList zones, out Dictionary<int,int> migrationMapping)
        {
            Logger.Info("ParseMELNERIOZoneAndZoneJSon : A");
            using (new FunctionLogger("MELNERIOXmlParser.ParseMELNERIOZoneAndZoneJSon"))
            {
                try
                {
                    // A null stream is turned into an exception so it takes the same path as any
                    // other failure: it is logged through Logger.Error and all three outputs are
                    // null.
                    if (stream == null)
                    {
                        spots = null;
                        zones = null;
                        migrationMapping = null;
                        throw new Exception("ParseMELNERIOZoneAndZoneJSon : Stream is null");
                    }

                    Logger.Info("ParseMELNERIOZoneAndZoneJSon : B");

                    // The whole stream is read into memory before deserializing. The StreamReader
                    // is not disposed here, so closing the stream stays with the caller.
                    var inputString = new StreamReader(stream).ReadToEnd();
                    var json = ObviriaJSonSerializer.Deserialize<ZoneAndSpotDataJSon>(inputString);

                    Logger.Info("ParseMELNERIOZoneAndZoneJSon : C");

                    if (json == null)
                        throw new Exception("ParseMELNERIOZoneAndZoneJSon : Result of Deserialize is null");

                    // Outputs are filled in the order spots, zones, mapping. If a later step
                    // throws, the catch resets all three, so a caller never gets a partly filled
                    // result.
                    spots = new SurfSpotList();
                    foreach (var jsonSpot in json.Spots)
                    {
                        var surfSpot = new SurfSpot()
                        {
                            FID = jsonSpot.FID,
                            Name = jsonSpot.Name,
                            ShortName = jsonSpot.SpotID,
                            ZoneFid = jsonSpot.ZoneFid,
                            SpotAndCityNameAreSame = jsonSpot.SpotAndCityNameAreSame,
                            City = jsonSpot.City,
                            Position = LatLon.FromLatLonDegree(jsonSpot.LatituteDegree, jsonSpot.LongitudeDegree),
                            Country = jsonSpot.Country,
                            OffshoreWindDirection = Angle.FromDeg(jsonSpot.OffshoreWindDirectionDegree),
                            Region = jsonSpot.Region,
                            TimeZoneIana = jsonSpot.TimeZoneIana,
                            TimeZoneId = jsonSpot.TimeZoneId,
                        };
                        spots.Add(surfSpot);
                    }
                    Logger.Info("ParseMELNERIOZoneAndZoneJSon : D");


                    zones = new SurfZoneList();
                    foreach (var jsonZone in json.Zones)
                    {
                        var surfZone = new SurfZone()
                        {
                            FID = jsonZone.FID,
                            ImageUrl = jsonZone.ImageUrl,
                            Name = jsonZone.Name,
                            DefaultSurfSpotFID = jsonZone.DefaultSurfSpotFID,
                        };
                        zones.Add(surfZone);
                    }
                    Logger.Info("ParseMELNERIOZoneAndZoneJSon : E");


                    migrationMapping = new Dictionary<int, int>();
                    // Duplicate OldFID entries do not throw; the indexer keeps the last one, so
                    // the entries 5→7 then 5→9 map 5 to 9.
                    foreach (var jsonMapping in json.MigrationMapping)
                        migrationMapping[jsonMapping.OldFID] = jsonMapping.NewFID;
                    
                    Logger.Info("ParseMELNERIOZoneAndZoneJSon : F");
                }
                catch (Exception ex)
                {
                    Logger.Error("ParseMELNERIOZoneAndZoneJSon Exception", ex);
                    spots = null;
                    zones = null;
                    migrationMapping = null;
                }
            }
        }

        /// <summary>
        /// Parser for the XML catalogue format. Zone and Spot children share one set of locals, and
        /// a null stream returns both outputs null without throwing. A zone is added only if its
        /// FID is not -1 and its Name is not empty. A spot is added only if its SurfZoneFID is not
        /// -1 and both FullName and ShortName are non-empty.
        /// </summary>
        public static void ParseMELNERIOZoneAndZoneXml(Stream stream, out SurfSpotList spots, out SurfZoneList zones)
        {
            if (stream == null)
            {
                spots = null;
                zones = null;
                return;
            }

            try
            {
                XmlReaderSettings readerSetting = new XmlReaderSettings();
                // Requires one well-formed document; a fragment or malformed input throws from
                // Read and ends in the catch with both outputs null.
                readerSetting.ConformanceLevel = ConformanceLevel.Document;
                using (XmlReader reader = XmlReader.Create(stream, readerSetting))
                {
                    int surfZoneFID = -1;
                    string zoneName = "";
                    string spotName = "";
                    string spotShortName = "";
                    int spotSurfZoneFID = -1;
                    string zoneImagesUrl = "";

                    zones = new SurfZoneList();
                    spots = new SurfSpotList();

                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            switch (reader.Name)
                            {
                                case "Name":
                                    if (reader.IsStartElement() || reader.MoveToContent() == XmlNodeType.Element)
                                        zoneName = reader.ReadString();
                                    break;

                                case "FID":
                                    // Int32.TryParse writes 0 on failure, so <FID>abc</FID> sets
                                    // surfZoneFID to 0 rather than -1, and the zone still passes
                                    // the FID check.
                                    if (reader.IsStartElement() || reader.MoveToContent() == XmlNodeType.Element)
                                        Int32.TryParse(reader.ReadString(), out surfZoneFID);
                                    break;

                                case "SurfZoneFID":
                                    if (reader.IsStartElement() || reader.MoveToContent() == XmlNodeType.Element)
                                        Int32.TryParse(reader.ReadString(), out spotSurfZoneFID);
                                    break;

                                case "ShortName":
                                    if (reader.IsStartElement() || reader.MoveToContent() == XmlNodeType.Element)
                                        spotShortName = reader.ReadString();
                                    break;

                                case "FullName":
                                    if (reader.IsStartElement() || reader.MoveToContent() == XmlNodeType.Element)
                                        spotName = reader.ReadString();
                                    break;

                                case "ImageUrl":
                                    if (reader.IsStartElement() || reader.MoveToContent() == XmlNodeType.Element)
                                        zoneImagesUrl = reader.ReadString();
                                    break;

                            }
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            // A closing Zone tag emits the zone when it is complete, then clears
                            // the shared name, FID and URL locals so the next element starts
                            // empty.
                            if (reader.Name == "Zone")
                            {
                                if (surfZoneFID != -1 && !String.IsNullOrEmpty(zoneName))
                                    zones.Add(new SurfZone() { FID = surfZoneFID, Name = zoneName, ImageUrl = zoneImagesUrl });
                                surfZoneFID = -1;
                                zoneName = "";
                                spotName = "";
                                spotShortName = "";
                                zoneImagesUrl = "";
                            }
                            else if (reader.Name == "Spot")
                            {
                                // A spot that lacks its zone FID or either name is dropped without
                                // any log entry.
                                if (spotSurfZoneFID != -1 && !String.IsNullOrEmpty(spotName) && !String.IsNullOrEmpty(spotShortName))
                                    spots.Add(new SurfSpot() { Name = spotName, ShortName = spotShortName, ZoneFid = spotSurfZoneFID, FID = surfZoneFID });
                                surfZoneFID = -1;
                                zoneName = "";
                                spotName = "";
                                spotShortName = "";
                                zoneImagesUrl = "";
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any XmlException or other failure throws away both partial lists instead of
                // returning what was read so far.
                zones = null;
                spots = null;
            }
        }

        /// <summary>
        /// Parses one spot's forecast XML into a SurfDaysContainer keyed by DayNumber. Child values
        /// build up in locals and become a SurfDay when a Day element closes. Any failure,
        /// including a null stream, returns null.
        /// </summary>
        public static SurfDaysContainer ParseMELNERIOSpotXml(Stream stream)
        {
            SurfDaysContainer surfDays = null;
            try
            {
                if (stream == null)
                    throw new Exception("Le stream de l'xml est null");

                XmlReaderSettings readerSetting = new XmlReaderSettings();
                readerSetting.ConformanceLevel = ConformanceLevel.Document;
                // Keyed by DayNumber, so a repeated number replaces the earlier entry; two Days
                // numbered 3 leave only the second.
                Dictionary<int, SurfDay> surfDaysDic = new Dictionary<int, SurfDay>();

                using (XmlReader reader = XmlReader.Create(stream, readerSetting))
                {
                    int dayNumber = -1;
                    UtcDate dayUtc = UtcDate.Empty;

                    string imageUrl = "";
                    string lowTide1 = "";
                    string lowTide2 = "";
                    string highTide1 = "";
                    string highTide2 = "";
                    string comment = "";
                    int coefficient = -1;
                    int numberOfStars = -1;


                    // note : <SpotShortName> is parsed and ignorated.

                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            switch (reader.Name)
                            {
                                case "FullImageUrlFormat":
                                    reader.ReadString(); // <= This is parsed and ignorated.
                                    break;
                                case "SpotShortName":
                                    reader.ReadString(); // <= This is parsed and ignorated.
                                    break;
                                case "SurfDayDate":
                                    reader.ReadString(); // <= This is parsed and ignorated.
                                    break;
                                case "DayNumber":
                                    Int32.TryParse(reader.ReadString(), out dayNumber);
                                    break;
                                case "DayName":
                                    reader.ReadString(); // <= This is parsed and ignorated.
                                    break;
                                case "DayDateUTC":
                                    long dayDateUTC;
                                    // The text is parsed as a long and passed to
                                    // UtcDate.FromFileTimeUtc. Text that does not parse sets
                                    // dayUtc back to Empty rather than keeping an earlier value.
                                    if (long.TryParse(reader.ReadString(), out dayDateUTC) == true)
                                        dayUtc = UtcDate.FromFileTimeUtc(dayDateUTC);
                                    else
                                        dayUtc = UtcDate.Empty;
                                    break;
                                case "DayDateLocal":
                                    long dayDateLocal;
                                    if (long.TryParse(reader.ReadString(), out dayDateLocal) == true)
                                    {
                                        UtcDate.FromFileTimeUtc(dayDateLocal);
                                    }
                                    break;
                                case "Coefficient":
                                    // A non-numeric Coefficient or Stars value makes TryParse
                                    // write 0, so the day gets 0 rather than the -1 default.
                                    Int32.TryParse(reader.ReadString(), out coefficient);
                                    break;

                                case "Stars":
                                    Int32.TryParse(reader.ReadString(), out numberOfStars);
                                    break;

                                case "ImageUrl":
                                    imageUrl = reader.ReadString();
                                    break;
                                case "LowTide1":
                                    lowTide1 = reader.ReadString();
                                    break;
                                case "LowTide2":
                                    lowTide2 = reader.ReadString();
                                    break;
                                case "HighTide1":
                                    highTide1 = reader.ReadString();
                                    break;
                                case "HighTide2":
                                    highTide2 = reader.ReadString();
                                    break;
                                case "Comment":
                                    comment = reader.ReadString();
                                    break;
                                default:
                                    break;
                            }
                        }
                        else if (   reader.NodeType == XmlNodeType.EndElement &&
                                    reader.Name == "Day")
                        {

                            // The day's date is paired with the local time zone. When DayDateUTC
                            // was missing or did not parse, it is built from UtcDate.Empty.
                            SuperDate utcDate = new SuperDate(dayUtc, SuperTimeZone.Local);

                            // A day is stored only when it has a DayNumber and a non-empty
                            // ImageUrl; otherwise its values are discarded by the reset below.
                            if (dayNumber != -1 && !String.IsNullOrEmpty(imageUrl))
                                surfDaysDic[dayNumber] = new SurfDay(utcDate, dayNumber)
                                {
                                    HighTide1 = highTide1,
                                    LowTide1 = lowTide1,
                                    HighTide2 = highTide2,
                                    LowTide2 = lowTide2,
                                    Coefficient = coefficient,
                                    NumberOfStars = numberOfStars,
                                    Comment = comment
                                };
                            // Every value is reset between days, so nothing carries over into the
                            // next Day when that day leaves it out.
                            dayNumber = -1;
                            imageUrl = "";
                            dayUtc = UtcDate.Empty;
                            lowTide1 = "";
                            lowTide2 = "";
                            highTide1 = "";
                            highTide2 = "";
                            comment = "";
                            coefficient = -1;
                            numberOfStars = -1;

                        }
                    }
                }
                // Input with no qualifying Day still produces an empty container, not null.
                if (surfDaysDic != null)
                    surfDays = new SurfDaysContainer(surfDaysDic);

            }
            catch
            {
                // Any parse or read failure returns null instead of a partly filled container.
                surfDays = null;
            }

            return surfDays;
        }
    }
}
