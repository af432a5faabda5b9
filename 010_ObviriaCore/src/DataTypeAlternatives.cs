/*
 * Defines a fixed catalogue of weather and ocean-wave data types. Each entry carries a display
 * Name, a short Id and up to six alternative variable labels. The static fields create each entry
 * once, and the static constructor then groups them into wave lists and into the private _AllType
 * registry. FromName, FromId and FromVariableName scan that registry case-insensitively to map an
 * incoming label to a catalogue entry, and IsWellKnown turns those scans into a yes/no test.
 * Entries compare and equal each other by Name, not by reference.
 */
using System;
using System.Collections.Generic;

namespace Obviria.Core
{
    /// <summary>
    /// The attribute shows Name in the debugger; the DebuggerDisplay property further down returns
    /// Id and is not what this attribute reads.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Name}")]
    public class DataTypeAlternatives : IComparable<DataTypeAlternatives>, IEquatable<DataTypeAlternatives>
    {
		/// <summary>
		/// Registry scanned by every lookup method, filled once by the static constructor and
		/// exposed through the getter-only AllType property; its order decides which entry a lookup
		/// returns.
		/// </summary>
		private static List<DataTypeAlternatives> _AllType;
		/// <summary>
		/// Wave groupings filled by the static constructor: the first three group entries by
		/// measured quantity (period, height, direction), the next five by wave system, and AllWave
		/// joins the three quantity lists.
		/// </summary>
		public static List<DataTypeAlternatives> AllWavePeriod;
		public static List<DataTypeAlternatives> AllWaveHeight;
		public static List<DataTypeAlternatives> AllWaveDirection;
		public static List<DataTypeAlternatives> AllGlobalWave;
		public static List<DataTypeAlternatives> AllPrimaryWave;
		public static List<DataTypeAlternatives> AllSecondaryWave;
		public static List<DataTypeAlternatives> AllTertiaryWave;
		public static List<DataTypeAlternatives> AllWindWave;
		public static List<DataTypeAlternatives> AllWave;


		/// <summary>
		/// Static fields are initialised in declaration order before the static constructor body
		/// runs, so every list built there already sees these instances. Alias slots that are not
		/// passed are stored as empty strings.
		/// </summary>
		public static readonly DataTypeAlternatives Unknown = new DataTypeAlternatives("Unknown", "UKWN");
		/// <summary>
		/// Arguments after name and id fill Alias1 onward, so VentU gets "UGRD:10 m above ground",
		/// "UGRD:surface" and "UGRD:10-HTGL" as Alias1 to Alias3, and Alias4 to Alias6 stay empty.
		/// </summary>
		public static readonly DataTypeAlternatives VentU = new DataTypeAlternatives("Wind U", "WNDU", "UGRD:10 m above ground", "UGRD:surface","UGRD:10-HTGL");
		public static readonly DataTypeAlternatives VentV = new DataTypeAlternatives("Wind V", "WNDV", "VGRD:10 m above ground", "VGRD:surface", "VGRD:10-HTGL");
		public static readonly DataTypeAlternatives WindSpeed = new DataTypeAlternatives("Wind Speed", "WNDSPD", "WIND:surface", "WIND");
		public static readonly DataTypeAlternatives WindDirection = new DataTypeAlternatives("Wind Direction", "WNDDIR", "WDIR:surface", "WDIR");
		public static readonly DataTypeAlternatives CloudCoverTotal = new DataTypeAlternatives("Cloud Cover Total", "CLDTOT", "TCDC:entire atmosphere", "TCDC:0-SFC", "TCDC:0-EATM");
		public static readonly DataTypeAlternatives CloudBoundaryLayer = new DataTypeAlternatives("Cloud Boundary Layer", "CLDBND", "TCDC:boundary layer cloud layer");
		public static readonly DataTypeAlternatives CloudLow = new DataTypeAlternatives("Cloud Low", "CLDLOW", "LCDC:0-LCY", "LCDC:0-SFC", "LCDC:low cloud layer");
		public static readonly DataTypeAlternatives CloudMiddle = new DataTypeAlternatives("Cloud Middle", "CLDMDL", "MCDC:0-MCY", "MCDC:0-SFC", "MCDC:middle cloud layer");
		public static readonly DataTypeAlternatives CloudHigh = new DataTypeAlternatives("Cloud High", "CLDHIG", "HCDC:0-HCY", "HCDC:0-SFC", "HCDC:high cloud layer");
		public static readonly DataTypeAlternatives TemperatureMin = new DataTypeAlternatives("Temperature Min", "TMPMIN", "TMIN:2 m above ground", "TMIN:2-HTGL");
		public static readonly DataTypeAlternatives TemperatureMax = new DataTypeAlternatives("Temperature Max", "TMPMAX","TMAX:2 m above ground", "TMAX:2-HTGL");
		public static readonly DataTypeAlternatives Temperature = new DataTypeAlternatives("Temperature", "TMP", "TMP:2 m above ground", "TMP:2-HTGL");
		public static readonly DataTypeAlternatives Precipitation = new DataTypeAlternatives("Precipitation", "PRATE", "PRATE:surface","PRATE:0-SFC","TPRATE:0-SFC");
		/// <summary>
		/// Has no aliases and is not added to _AllType, so FromName, FromId and FromVariableName
		/// never return it.
		/// </summary>
		public static readonly DataTypeAlternatives AccumulatedPrecipitation6H = new DataTypeAlternatives("Accumulated Precipitation 6H", "ACC6H");
		public static readonly DataTypeAlternatives Land = new DataTypeAlternatives("Land", "LAND", "LAND:surface", "LAND:0-SFC");
		public static readonly DataTypeAlternatives SeaSurfaceTemperature = new DataTypeAlternatives("Sea Surface Temperature", "SST", "votemper", "thetao");
		/// <summary>
		/// These two are also left out of _AllType and cannot be reached by any lookup.
		/// </summary>
		public static readonly DataTypeAlternatives WindU_DontUse = new DataTypeAlternatives("windu_dontuse", "WNDU__");
		public static readonly DataTypeAlternatives WindV_DontUse = new DataTypeAlternatives("windv_dontuse", "WNDV__");
		public static readonly DataTypeAlternatives SnowPrecipitation = new DataTypeAlternatives("Snow Precipitation", "SNOWPRECIP", "SPRATE:0-SFC");
		public static readonly DataTypeAlternatives SnowDepth = new DataTypeAlternatives("Snow Depth", "SNOD", "SNOD:surface", "SNOD:0-SFC");
		public static readonly DataTypeAlternatives Visibility = new DataTypeAlternatives("Visibility", "VIS", "VIS:surface", "VIS:0-SFC");
		public static readonly DataTypeAlternatives Isotherm0 = new DataTypeAlternatives("Isotherm0", "IS0", "ISO0");

		/// <summary>
		/// These seven are in _AllType but have no aliases, so only their Name or Id resolves them.
		/// </summary>
		public static readonly DataTypeAlternatives WaveStrokeDriftX = new DataTypeAlternatives("WaveStrokeDriftX", "VSDX");
		public static readonly DataTypeAlternatives WaveStrokeDriftY = new DataTypeAlternatives("WaveStrokeDriftY", "VSDY");
		public static readonly DataTypeAlternatives WaveMaxCrestHeight = new DataTypeAlternatives("WaveMaxCrestHeight", "VMXL");
		public static readonly DataTypeAlternatives WaveMaxHeight = new DataTypeAlternatives("WaveMaxHeight", "VCMX");
		public static readonly DataTypeAlternatives WavePeakPeriod = new DataTypeAlternatives("WavePeakPeriod", "VTPK");
		public static readonly DataTypeAlternatives WavePeakFromDirection = new DataTypeAlternatives("WavePeakFromDirection", "VPED");
		public static readonly DataTypeAlternatives WaveMeanPeriodTm02 = new DataTypeAlternatives("WaveMeanPeriodTm02", "VTM02");
		/// <summary>
		/// From here to PeriodDirectionV the fields are not readonly; assigning a new instance to
		/// one does not change the lists already built by the static constructor, which keep the
		/// original object. Here Id and Alias1 are both "t01".
		/// </summary>
		public static DataTypeAlternatives GlobalWavePeriod_PrevimerRollBack = new DataTypeAlternatives("Global Wave Period - Previmer Rollback", "t01", "t01");
		/// <summary>
		/// Shares Id "VTPK" with WavePeakPeriod and GlobalWaveMeanPeriodTm02; only WavePeakPeriod
		/// is in _AllType, so FromId("VTPK") returns WavePeakPeriod and these two are never
		/// returned by a lookup.
		/// </summary>
		public static DataTypeAlternatives GlobalWavePeriodAtSpectralPeak = new DataTypeAlternatives("Global Wave Peak Period", "VTPK");
		/// <summary>
		/// Id "VTM10" is also Alias4 of GlobalWavePeriod; because this entry is not in _AllType,
		/// FromVariableName("VTM10") resolves to GlobalWavePeriod.
		/// </summary>
		public static DataTypeAlternatives GlobalWaveMeanPeriodTm10 = new DataTypeAlternatives("Global Wave Spectra Moments Wave Period Tm-10", "VTM10");
		public static DataTypeAlternatives GlobalWaveMeanPeriodTm02 = new DataTypeAlternatives("Global Wave Spectra Moments Wave Period Tm02", "VTPK");
		/// <summary>
		/// The empty strings only hold alias positions: Aliases and HasAlias skip them, so this
		/// entry exposes "hs", "HTSGW:1-SFC", "HTSGW:surface" and "VHM0" in that order.
		/// </summary>
		public static DataTypeAlternatives GlobalWaveHeight = new DataTypeAlternatives("Global Swell Height (combined)", "HTSGW", "hs", "", "HTSGW:1-SFC", "HTSGW:surface", "", "VHM0");
		public static DataTypeAlternatives GlobalWaveDirection = new DataTypeAlternatives("Global Wave Direction", "DIRPW", "DIRPW:1-SFC", "dir", "", "DIRPW:surface", "VMDR");
		public static DataTypeAlternatives GlobalWavePeriod = new DataTypeAlternatives("Global Wave Period", "PERPW", "PERPW:1-SFC", "", "PERPW:surface", "VTM10");
		public static DataTypeAlternatives WindWaveHeight = new DataTypeAlternatives("Wind Wave Height", "WVHGT", "WVHGT:1-SFC", "WVHGT:surface", "phs0", "VHM0_WW");
		public static DataTypeAlternatives WindWaveDirection = new DataTypeAlternatives("Wind Wave Direction", "WVDIR", "WVDIR:1-SFC", "WVDIR:surface", "pdir0", "VMDR_WW");
		public static DataTypeAlternatives WindWavePeriod = new DataTypeAlternatives("Wind Wave Period", "WVPER", "WVPER:1-SFC", "WVPER:surface", "ptp0", "VTM01_WW");
		public static DataTypeAlternatives Swell1Height = new DataTypeAlternatives("Swell 1 Height", "SW1HGT", "SWELL:1 in sequence", "SWELL:1-RESERVED(241)", "hs1", "VHM0_SW1");
		public static DataTypeAlternatives Swell1Direction = new DataTypeAlternatives("Swell 1 Direction", "SW1DIR", "SWDIR:1 in sequence", "SWDIR:1-RESERVED(241)", "pdir1", "VMDR_SW1");
		public static DataTypeAlternatives Swell1Period = new DataTypeAlternatives("Swell 1 Period", "SW1PER", "SWPER:1 in sequence", "SWPER:1-RESERVED(241)", "ptp1", "VTM01_SW1");
		public static DataTypeAlternatives Swell2Height = new DataTypeAlternatives("Swell 2 Height", "SW2HGT", "SWELL:2 in sequence", "SWELL:2-RESERVED(241)", "hs2", "VHM0_SW2");
		public static DataTypeAlternatives Swell2Direction = new DataTypeAlternatives("Swell 2 Direction", "SW2DIR", "SWDIR:2 in sequence", "SWDIR:2-RESERVED(241)", "pdir2", "VMDR_SW2");
		public static DataTypeAlternatives Swell2Period = new DataTypeAlternatives("Swell 2 Period", "SW2PER", "SWPER:2 in sequence", "SWPER:2-RESERVED(241)", "ptp2", "VTM01_SW2");
		public static DataTypeAlternatives Swell3Height = new DataTypeAlternatives("Swell 3 Height", "SW3HGT", "SWELL:3 in sequence", "SWELL:3-RESERVED(241)", "hs3");
		public static DataTypeAlternatives Swell3Direction = new DataTypeAlternatives("Swell 3 Direction", "SW3DIR", "SWDIR:3 in sequence", "SWDIR:3-RESERVED(241)", "pdir3");
		public static DataTypeAlternatives Swell3Period = new DataTypeAlternatives("Swell 3 Period", "SW3PER", "SWPER:3 in sequence", "SWPER:3-RESERVED(241)", "ptp3");
		/// <summary>
		/// Neither period-direction entry is in _AllType, so both can only be used through these
		/// fields.
		/// </summary>
		public static DataTypeAlternatives PeriodDirectionU = new DataTypeAlternatives("Period Direction U", "PERDIR_U");
		public static DataTypeAlternatives PeriodDirectionV = new DataTypeAlternatives("Period Direction V", "PERDIR_V");

		public static readonly DataTypeAlternatives CloudConvective = new DataTypeAlternatives("CloudConvective", "CLDCVV","TCDC:convective cloud layer","TCDC:0-CCY");
		public static readonly DataTypeAlternatives SeaSurfacePeakFrequency = new DataTypeAlternatives("Sea Surface Peak Frequency", "PKFREQ", "fp");
		public static readonly DataTypeAlternatives SeaSurfaceWaveDirectionalSpreading = new DataTypeAlternatives("Sea Surface Wave Directional Spreading", "WVSPRD", "spr");
		public static readonly DataTypeAlternatives BottomAltitude = new DataTypeAlternatives("Bottom Altitude", "BOTALT", "BottomAltitude");

        /// <summary>
        /// Name and Id are fixed after construction, but the alias properties are publicly
        /// settable; changing an alias on a shared static instance changes what every later lookup
        /// matches.
        /// </summary>
        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Alias1 { get; set; }
        public string Alias2 { get; set; }
        public string Alias3 { get; set; }
        public string Alias4 { get; set; }
        public string Alias5 { get; set; }
        public string Alias6 { get; set; }

        /// <summary>
        /// Every construction path in this class passes MinMax.Empty, and Clone copies the source
        /// value, so the instances built here carry MinMax.Empty.
        /// </summary>
        public MinMax MinMax { get; private set; }
        /// <summary>
        /// Builds a new list on each call, in slot order Alias1 to Alias6, leaving out null or
        /// empty slots; editing the returned list does not change the entry.
        /// </summary>
        public List<string> Aliases
        {
	        get
	        {
		        var l = new List<string>();
		        if (!string.IsNullOrEmpty(Alias1))
		        {
			        l.Add(Alias1);
				}
		        if (!string.IsNullOrEmpty(Alias2))
		        {
			        l.Add(Alias2);
		        }
		        if (!string.IsNullOrEmpty(Alias3))
		        {
			        l.Add(Alias3);
		        }
		        if (!string.IsNullOrEmpty(Alias4))
		        {
			        l.Add(Alias4);
		        }
		        if (!string.IsNullOrEmpty(Alias5))
		        {
			        l.Add(Alias5);
		        }
		        if (!string.IsNullOrEmpty(Alias6))
		        {
			        l.Add(Alias6);
		        }
		        return l;
	        }
        }

        /// <summary>
        /// The shorter constructors chain into the nine-argument one and pad the missing aliases
        /// with empty strings, not null.
        /// </summary>
        private DataTypeAlternatives(string name, string id)
		   : this(name, id, "", "", "", "", "","", MinMax.Empty)
        {
            this.Id = id;
        }

        private DataTypeAlternatives(string name, string id, string alias1)
            : this(name, id, alias1, "", "", "", "", "", MinMax.Empty)
        {
        }

        private DataTypeAlternatives(string name, string id, string alias1, string alias2)
            : this(name, id, alias1, alias2, "", "", "", "", MinMax.Empty)
        {
        }

		private DataTypeAlternatives(string name, string id, string alias1, string alias2, string alias3)
            : this(name, id, alias1, alias2, alias3, "", "", "", MinMax.Empty)
        {
        }

		private DataTypeAlternatives(string name, string id, string alias1, string alias2, string alias3, string alias4)
			: this(name, id, alias1, alias2, alias3, alias4, "", "", MinMax.Empty)
		{
		}

		private DataTypeAlternatives(string name, string id, string alias1, string alias2, string alias3, string alias4, string alias5)
			: this(name, id, alias1, alias2, alias3, alias4, alias5, "", MinMax.Empty)
		{
		}

		private DataTypeAlternatives(string name, string id, string alias1, string alias2, string alias3, string alias4, string alias5, string alias6)
			: this(name, id, alias1, alias2, alias3, alias4, alias5, alias6, MinMax.Empty)
		{
		}

		private DataTypeAlternatives(string name, string id, string alias1, string alias2, string alias3, string alias4, string alias5, string alias6, MinMax minMax)
        {
            this.Name = name;
            this.Id = id;
            this.MinMax = minMax;
            Alias1 = alias1;
            Alias2 = alias2;
            Alias3 = alias3;
            Alias4 = alias4;
            Alias5 = alias5;
            Alias6 = alias6;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Starts from the two-argument constructor and copies Alias1 to Alias4 and MinMax; Alias5
        /// and Alias6 of the copy stay empty.
        /// </summary>
        private DataTypeAlternatives Clone()
        {
            var d = new DataTypeAlternatives(Name, Id);
            d.Alias1 = Alias1;
            d.Alias2 = Alias2;
            d.Alias3 = Alias3;
            d.Alias4 = Alias4;
            d.MinMax = MinMax;
            return d;
        }


        /// <summary>
        /// Runs once, after every static field initialiser above, so each list holds the
        /// already-created instances.
        /// </summary>
        static DataTypeAlternatives()
        {
			AllWavePeriod = new List<DataTypeAlternatives> { Swell1Period, Swell2Period ,Swell3Period, GlobalWavePeriod, WindWavePeriod };
			AllWaveHeight = new List<DataTypeAlternatives> { WindWaveHeight,GlobalWaveHeight , Swell3Height, Swell2Height,Swell1Height };
			AllWaveDirection = new List<DataTypeAlternatives> { Swell1Direction, Swell2Direction, Swell3Direction,GlobalWaveDirection, WindWaveDirection};

			AllPrimaryWave = new List<DataTypeAlternatives> {Swell1Period, Swell1Height, Swell1Direction};
			AllGlobalWave = new List<DataTypeAlternatives> { GlobalWavePeriod, GlobalWaveHeight, GlobalWaveDirection};
			AllSecondaryWave = new List<DataTypeAlternatives> { Swell2Period, Swell2Height,Swell2Direction };
			AllTertiaryWave = new List<DataTypeAlternatives> { Swell3Period, Swell3Height, Swell3Direction };
			AllWindWave = new List<DataTypeAlternatives> { WindWavePeriod, WindWaveHeight, WindWaveDirection };

			// AllWave has 15 entries: the five periods, then the five heights, then the five
			// directions, with no entry repeated.
			AllWave = new List<DataTypeAlternatives>();
			AllWave.AddRange(AllWavePeriod);
			AllWave.AddRange(AllWaveHeight);
			AllWave.AddRange(AllWaveDirection);

			// Entries created above but not listed here (AccumulatedPrecipitation6H, the two
			// DontUse entries, GlobalWavePeriodAtSpectralPeak, GlobalWaveMeanPeriodTm10,
			// GlobalWaveMeanPeriodTm02, PeriodDirectionU and PeriodDirectionV) are invisible to
			// every lookup and to IsWellKnown.
			_AllType = new List<DataTypeAlternatives> {
                Unknown, VentU, VentV, WindSpeed, WindDirection,
                CloudCoverTotal, CloudBoundaryLayer, CloudLow, CloudMiddle, CloudHigh,CloudConvective,
                TemperatureMin, TemperatureMax, Temperature, Precipitation, Land,
                GlobalWaveHeight, GlobalWaveDirection, GlobalWavePeriod,GlobalWavePeriod_PrevimerRollBack,
	            WindWaveDirection, WindWavePeriod, WindWaveHeight,
                Swell1Direction, Swell1Period, Swell1Height,
                Swell2Direction, Swell2Period,Swell2Height,
                Swell3Direction, Swell3Period,Swell3Height,
                SeaSurfacePeakFrequency, SeaSurfaceWaveDirectionalSpreading,SeaSurfaceTemperature,
				BottomAltitude, SnowDepth,SnowPrecipitation,Visibility,Isotherm0,
				WaveStrokeDriftX,WaveStrokeDriftY,WaveMaxCrestHeight,WaveMaxHeight,WavePeakPeriod,WavePeakFromDirection,WaveMeanPeriodTm02
			};
		}




		/// <summary>
		/// Returns the first registry entry whose Name matches ignoring case, or null; for example
		/// "wind u" returns VentU.
		/// </summary>
		public static DataTypeAlternatives FromName(string name)
        {
            foreach (var t in AllType)
            {
                if (string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return t;
                }
            }

            return null; // we didn't find any that match.
        }

        /// <summary>
        /// Same first-match scan as FromName but on Id, so with duplicate Ids the earlier registry
        /// entry wins.
        /// </summary>
        public static DataTypeAlternatives FromId(string id)
        {
            foreach (var t in AllType)
            {
                if (string.Equals(t.Id, id, StringComparison.OrdinalIgnoreCase))
                {
                    return t;
                }
            }

            return null; // we didn't find any that match.
        }

        /// <summary>
        /// Checks Name, Id and all six alias slots of every registry entry and keeps overwriting
        /// match, so when several entries match, the last one in _AllType wins. For example "vhm0"
        /// equals Alias6 of GlobalWaveHeight and returns it. An empty variableName equals the empty
        /// alias slots, so it returns the last entry with an empty slot instead of null.
        /// </summary>
        public static DataTypeAlternatives FromVariableName(string variableName, bool returnsNullIfTypeIsUnknown = true)
        {
            DataTypeAlternatives match = null;

            foreach (var t in AllType)
            {
                if (string.Equals(t.Name, variableName, StringComparison.OrdinalIgnoreCase))
                {
                    match = t;
                }

                if (string.Equals(t.Id, variableName, StringComparison.OrdinalIgnoreCase))
                {
                    match = t;
                }

                if (string.Equals(t.Alias1, variableName, StringComparison.OrdinalIgnoreCase))
                {
                    match = t;
                }

                if (string.Equals(t.Alias2, variableName, StringComparison.OrdinalIgnoreCase))
                {
                    match = t;
                }

                if (string.Equals(t.Alias3, variableName, StringComparison.OrdinalIgnoreCase))
                {
                    match = t;
                }

                if (string.Equals(t.Alias4, variableName, StringComparison.OrdinalIgnoreCase))
                {
                    match = t;
                }
				if (string.Equals(t.Alias5, variableName, StringComparison.OrdinalIgnoreCase))
				{
					match = t;
				}
				if (string.Equals(t.Alias6, variableName, StringComparison.OrdinalIgnoreCase))
				{
					match = t;
				}
			}

			// With returnsNullIfTypeIsUnknown false, a miss yields a fresh placeholder instead of
			// null.
			if (match == null && !returnsNullIfTypeIsUnknown)
            {
                // The placeholder has an empty Id, no aliases and is not in _AllType; "foo" gives
                // Name "***foo***", so IsWellKnown on it returns false.
                match = new DataTypeAlternatives("***" + variableName + "***", "");
            }

            return match;
        }

        /// <summary>
        /// Uses the default returnsNullIfTypeIsUnknown of true, so a null result means no Name, Id
        /// or alias matched.
        /// </summary>
        public static bool IsWellKnown(string variableName)
        {
            var dt = FromVariableName(variableName);

            if (dt == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Uses the overloaded ==, which compares Names, so a separate instance with the same Name
        /// as a registry entry also counts as well known; null returns false.
        /// </summary>
        public static bool IsWellKnown(DataTypeAlternatives dta)
        {
            foreach (var dt in AllType)
            {
                if (dt == dta)
                {
                    return true;
                }
            }
            return false;
        }

        public static List<DataTypeAlternatives> AllType
        {
            get
            {
                return _AllType;
            }
        }

        public string DebuggerDisplay { get { return Id; } }

        #region IComparable<DataTypeAlternatives> Members

        /// <summary>
        /// Compares other's Name to this Name, the reverse of the usual order, so sorting puts
        /// names in descending order: with this "A" and other "B", the result is positive and "A"
        /// sorts after "B". A null other throws.
        /// </summary>
        public int CompareTo(DataTypeAlternatives other)
        {
            return other.Name.CompareTo(Name);
        }

        #endregion

        #region IEquatable<DataTypeAlternatives> Members

        /// <summary>
        /// Uses ordinal, case-sensitive string equality, unlike the case-insensitive lookups; other
        /// must not be null.
        /// </summary>
        public bool Equals(DataTypeAlternatives other)
        {
            return this.Name.Equals(other.Name);
        }

        public override bool Equals(object obj)
        {
            // A null or non-matching object gives false before the typed Equals is reached.
            if (!(obj is DataTypeAlternatives))
                return false;

            return this.Equals(obj as DataTypeAlternatives);
        }

        public static bool operator ==(DataTypeAlternatives a, DataTypeAlternatives b)
        {
            // The object casts below keep the null checks from calling this operator again.
            if (object.ReferenceEquals(a, b))
                return true;

            if ((object)a == null || (object)b == null)
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(DataTypeAlternatives a, DataTypeAlternatives b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

	    /// <summary>
	    /// Matches only the non-empty alias slots, ignoring case; Name and Id are not checked, and
	    /// an empty alias argument returns false because empty slots are never in Aliases.
	    /// </summary>
	    public bool HasAlias(string alias)
	    {
		    var isAlias = false;
		    foreach (var currentAlias in this.Aliases)
		    {
			    if (string.Equals(currentAlias, alias, StringComparison.OrdinalIgnoreCase))
			    {
				    isAlias = true;
			    }
			}

		    return isAlias;
	    }
	}
}
