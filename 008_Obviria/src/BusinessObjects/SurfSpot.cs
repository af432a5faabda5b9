/*
 * Describes a surf spot whose FID, Country, SpotName, time zones, Position, offshore heading and
 * city fields carry the MelnerioJSon attribute, with FID also marked MelnerioJSonOnlyFID. Most
 * properties are set-only and keep the value in a private field; only FID, SpotName and Position
 * can be read back through this type. ShortZoneName, SurfZone and MigrationSurfSpotFID have no
 * attribute.
 */
using ReefExplorer;
using SkiaSharp;
using System.Collections.Generic;
using System.Diagnostics;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.Core.Drawing;
using Obviria.CoreGeo.DNS;
using Obviria.CoreUnits;


namespace Obviria.BusinessObjects
{
    [DebuggerDisplay("SurfSpot {FID} {ShortZoneName} {SpotName}")]
    public class SurfSpot
    {
        #region ctor
        /// <summary>
        /// Seeds DataModelInfos with four null entries so indexes 0 to 3 exist and can be assigned
        /// through the indexer; Add would append a fifth.
        /// </summary>
        public SurfSpot()
        {

            DataModelInfos = new List<DataModelInfo>();
            DataModelInfos.Add(null);
            DataModelInfos.Add(null);
            DataModelInfos.Add(null);
            DataModelInfos.Add(null);
            MigrationSurfSpotFID = -666;
        }
        #endregion ctor



        #region Propriétés

        /// <summary>
        /// Private, so only code inside SurfSpot reads or fills these four slots.
        /// </summary>
        List<DataModelInfo> DataModelInfos { get; set; }

        [MelnerioJSonOnlyFID]
        [MelnerioJSon]
        public int FID
        {
            get;
            set;
        }
        string _Country;
        [MelnerioJSon]
        public string Country
        {
            set
            {
                _Country = value;
            }
        }
        [MelnerioJSon]
        public string SpotName
        {
            get;
            set;
        }

        string _ShortZoneName;
        public string ShortZoneName
        {
            set
            {
                _ShortZoneName = value;
            }
        }

        SurfZone _Zone;

        /// <summary>
        /// Stores the zone object itself; SurfZone marks its own FID with MelnerioJSonOnlyFID.
        /// </summary>
        public SurfZone SurfZone
        {
            set
            {
                _Zone = value;
            }
        }
        string _TimeZoneWindows;
        [MelnerioJSon]
        public string TimeZoneWindows
        {
            set
            {
                _TimeZoneWindows = value;
            }
        }
        string _TimeZoneIana;
        [MelnerioJSon]
        public string TimeZoneIana
        {
            set
            {
                _TimeZoneIana = value;
            }
        }
        [MelnerioJSon]
        public LatLon Position
        {
            get;
            set;
        }
        Angle _OffshoreWindFromWhichBlowing;
        [MelnerioJSon]
        public Angle OffshoreWindFromWhichBlowing
        {
            set
            {
                _OffshoreWindFromWhichBlowing = value;
            }
        }

        string _CityRegion;
        [MelnerioJSon]
        public string CityRegion
        {
            set
            {
                _CityRegion = value;
            }
        }

        string _CityName;
        [MelnerioJSon]
        public string CityName
        {
            set
            {
                _CityName = value;
            }
        }


        int _MigrationSurfSpotFID;
        /// <summary>
        /// Set-only like the others; its starting value of -666 comes from the constructor.
        /// </summary>
        public int MigrationSurfSpotFID
        {
            set
            {
                _MigrationSurfSpotFID = value;
            }
        }

        #endregion Propriétés

    }
}
