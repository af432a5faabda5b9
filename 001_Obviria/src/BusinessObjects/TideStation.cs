/*
 * Describes a tide station: its time zone, identifier, display name, height range, position and
 * secondary data. StationID carries both Melnerio attributes, while NameForHuman and Position
 * carry only MelnerioJSonAttribute. SecondaryInfo groups six double values with a
 * ReferenceStationID.
 */
using System;
using System.Diagnostics;
using Obviria.Core;

namespace Obviria.BusinessObjects;

[DebuggerDisplay("{StationID}")]
public class TideStation {
    public TimeSpan TimeZone { get; set; }

    [MelnerioJSonOnlyFIDAttribute]
    [MelnerioJSonAttribute]
    public string StationID { get; set; }

    [MelnerioJSonAttribute]
    public string NameForHuman { get; set; }


    public MinMax LowestHighestHeightMeter { get; set; }

    
    [MelnerioJSonAttribute]
    public LatLon Position { get; set; }

    public SecondaryInfo SecondaryInfo{  get; set; }

    /// <summary>
    /// This is a public static field, not a constant, so any code can reassign it.
    /// </summary>
    public static string BOUCAU = "Le Boucau, Adour Rvr";
}

public class SecondaryInfo() {
    public double ht_time_off { get; set; }
    public double ht_mpy { get; set; }
    public double ht_off { get; set; }
    public double lt_time_off { get; set; }
    public double lt_mpy { get; set; }
    public double lt_off { get; set; }

    public string ReferenceStationID { get; set; }
}
