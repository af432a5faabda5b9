/*
 * Full description of a surf spot: names, location, coast and wind angles, time zones, linked
 * stations and zones, and four per-data-model info slots. The constructor creates the slots as a
 * fixed list of four. SetDataModelInfo writes them by index, and the GetDataModelInfo overloads
 * search them by data model FID, so a slot must be filled before it can be found. Derived
 * properties build URL-friendly names, the offshore wind heading, and a check whether the spot and
 * city names share a word. GetMiniSurfSpot copies selected fields into a MiniSurfSpot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core;
using Obviria.Core.Data;
using ReefExplorer;

namespace Obviria.BusinessObjects
{
    [System.Diagnostics.DebuggerDisplay("SurfSpot {FID} {ShortZoneName} {SpotName}")]
    public class SurfSpot
    {
        public const int LABENNE_FID = 1292;
        public const int ESTACADE_FID = 1287;
        public const int PUERTO_ESCONDIDO_FID = 70;

        /// <summary>
        /// Always four entries, with null marking an empty slot. Slot position sets the search
        /// priority in GetDataModelInfo.
        /// </summary>
        private List<DataModelInfo> DataModelInfos { get; set; }
        public bool IsMainSpot { get; set; }
        [MelnerioJSonOnlyFID]
        [MelnerioJSon]
        public int FID { get; set; }
        public List<String> Aliases { get; set; }
        [MelnerioJSon]
        public String Country { get; set; }

        [MelnerioJSon]
        public String SpotName { get; set; }
        public String ShortZoneName { get; set; }

        public TideStation TideStation { get; set; }
        public SurfZone SurfZone { get; set; }

        public SuperTimeZone TimeZoneInfo
        {
            get
            {
                SuperTimeZone timeZone = null;
                try
                {
                    timeZone = new SuperTimeZone(TimeZoneIana);
                }
                catch { timeZone = null; }

                return timeZone;
            }
        }
        [MelnerioJSon]
        public String TimeZoneWindows { get; set; }
        [MelnerioJSon]
        public String TimeZoneIana { get; set; }

        public String SurfMapInfo { get; set; }
        [MelnerioJSon]
        public LatLon Position { get; set; }
        [MelnerioJSon]
        public MetarStation MetarStation { get; set; }
        public MapZone MapZone { get; set; }
        public int Version { get; set; }
        [MelnerioJSon]
        public Angle OffshoreWindFromWhichBlowing { get; set; }
        [MelnerioJSon]
        public Angle LocalCoastHeading { get; set; }
        [MelnerioJSon]
        public Angle GlobalCoastHeading { get; set; }
        [MelnerioJSon]
        public String CityRegion { get; set; }
        [MelnerioJSon]
        public String CityName { get; set; }
        public int MigrationSurfSpotFID { get; set; }

        /// <summary>
        /// Pre-fills the four slots with null so SetDataModelInfo can assign by index without
        /// growing the list. MigrationSurfSpotFID starts at -666.
        /// </summary>
        public SurfSpot()
        {
            this.DataModelInfos = new List<DataModelInfo>();
            this.DataModelInfos.Add(null);
            this.DataModelInfos.Add(null);
            this.DataModelInfos.Add(null);
            this.DataModelInfos.Add(null);
            this.MigrationSurfSpotFID = -666;
        }

        /// <summary>
        /// Builds a spot with FID -1. The short zone name falls back to Custom Spot when name is
        /// null or empty.
        /// </summary>
        public static SurfSpot CreateMinimal(string spotName, LatLon position, Angle offshoreHeading, string name)
        {
            return new SurfSpot() {
                SpotName = spotName,
                Position = position,
                LocalCoastHeading = offshoreHeading,
                FID = -1,
                ShortZoneName = String.IsNullOrEmpty(name) ? "Custom Spot" : name
            };
        }

        /// <summary>
        /// Copies the id, position, derived offshore heading and both time zone names.
        /// </summary>
        public MiniSurfSpot GetMiniSurfSpot()
        {
            return new MiniSurfSpot() { 
                FID = this.FID, 
                Position = this.Position,
                OffshoreWindHeading = this.OffshoreWindHeading,
                TimeZoneIana = TimeZoneIana,
                TimeZoneWindows = TimeZoneWindows
            };
        }

        /// <summary>
        /// Turns the direction the offshore wind blows from into the direction it blows toward by
        /// adding 180 degrees, so wind from 90 gives 270. An empty source angle is logged and
        /// returned as Angle.Empty.
        /// </summary>
        public Angle OffshoreWindHeading
        {
            get
            {
                Angle offshoreWind = OffshoreWindFromWhichBlowing;
                if (offshoreWind.IsEmpty)
                {
                    Logger.Error("SurfSpot.OffshoreWindFromWhichBlowing is empty; should not happen?");
                    return Angle.Empty;
                }

                return offshoreWind + Angle.Angle180;
            }
        }

        public String SpotNameForUrl
        {
            get
            {
                // Trims the name, collapses " - " to one hyphen, turns remaining spaces into
                // hyphens, then passes the result to Formatter.ReplaceAccents. For example, Les
                // Estagnots - France becomes Les-Estagnots-France before accent handling. A null
                // SpotName throws.
                return Formatter.ReplaceAccents(SpotName.Trim().Replace(" - ", "-").Replace(' ', '-'));
            }
        }

        public String SpotNameWithoutCountry
        {
            get
            {
                // Keeps the text before the first " - ", so Hossegor - France gives Hossegor. With
                // no separator, or one at position 0, it returns the whole name.
                int index = SpotName.IndexOf(" - ");
                if (index <= 0) return SpotName;
                return SpotName.Substring(0, index);
            }
        }

        /// <summary>
        /// Returns the info for the first model in list order that this spot has, so the caller's
        /// list order sets priority. Any exception, such as from a null list or a null entry, is
        /// logged and yields null.
        /// </summary>
        public DataModelInfo GetDataModelInfo(List<DataModel> dataModels)
        {
            try
            {
                foreach (var dataModel in dataModels)
                {
                    var dataModelInfo = GetDataModelInfo(dataModel.FID);
                    if (dataModelInfo != null) return dataModelInfo;
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Error(nameof(SpotName), ex);
                return null;
            }
        }

        public DataModelInfo GetDataModelInfo(DataModel dataModel)
        {
            return GetDataModelInfo(dataModel.FID);
        }

        public DataModelInfo GetDataModelInfoFromIndex(int index)
        {
            // Out-of-range indexes return null rather than throwing.
            if (index < 0) return null;
            if (index >= DataModelInfos.Count) return null;
            return DataModelInfos[index];
        }

        public void SetDataModelInfo(int index, DataModelInfo dataModelInfo)
        {
            // Only four slots exist, so any other index is logged and rejected with a plain
            // Exception.
            if (index < 0 || index > 3)
            {
                Logger.Error("index must be between 0 and 3");
                throw new Exception();
            }
            this.DataModelInfos[index] = dataModelInfo;
        }

        /// <summary>
        /// Checks slots 0 to 3 in order and returns the first whose DataModelFID matches, skipping
        /// empty slots; returns null when none matches.
        /// </summary>
        public DataModelInfo GetDataModelInfo(int dataModelFID)
        {
            DataModelInfo dmi;
            if (DataModelInfos[0] != null && DataModelInfos[0].DataModelFID == dataModelFID)
                dmi = DataModelInfos[0];

            else if (DataModelInfos.Count > 1 && DataModelInfos[1] != null && DataModelInfos[1].DataModelFID == dataModelFID)
                dmi = DataModelInfos[1];

            else if (DataModelInfos.Count > 2 && DataModelInfos[2] != null && DataModelInfos[2].DataModelFID == dataModelFID)
                dmi = DataModelInfos[2];

            else if (DataModelInfos.Count > 3 && DataModelInfos[3] != null && DataModelInfos[3].DataModelFID == dataModelFID)
                dmi = DataModelInfos[3];

            else
                dmi = null;

            return dmi;
        }

        /// <summary>
        /// Builds a new snapshot on each read, dropping empty slots and keeping slot order.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<DataModelInfo> ExistingDataModelInfos
        {
            get
            {
                return new System.Collections.ObjectModel.ReadOnlyCollection<DataModelInfo>(
                    DataModelInfos.Where(item => item != null).ToList());
            }
        }

        /// <summary>
        /// True when the spot and city names share an upper-cased word longer than three letters,
        /// splitting on spaces and hyphens. For example, Plage de Capbreton and Capbreton share
        /// CAPBRETON, while short words like DE never count. A missing city name, or any exception
        /// such as one from a null SpotName, gives false.
        /// </summary>
        public bool AreSpotAndCityNamesSame
        {
            get
            {
                bool result = false;

                try
                {
                    if (!String.IsNullOrEmpty(CityName))
                    {
                        var spotNameWords = SpotName.ToUpper().Split([' ', '-']).Where(s => s.Length > 3);
                        var cityNameWords = CityName.ToUpper().Split([' ', '-']).Where(s => s.Length > 3);

                        foreach (var sw in spotNameWords)
                        {
                            if (cityNameWords.Contains(sw))
                            {
                                result = true;
                                break;
                            }
                        }
                    }
                }
                catch { result = false; }

                return result;
            }
        }
    }
}
