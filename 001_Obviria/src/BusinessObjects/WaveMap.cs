/*
 * Stored wave map image bytes for a map zone at a date, with an optional MapZone2FID.
 */
using System;

namespace Obviria.BusinessObjects;

public class WaveMap {
    public int FID { get; set;}

    public DateTime Date { get; set; }

    public string MapZone { get; set; }

    public Byte[] ImageBuffer { get; set; }

    public int? MapZone2FID { get; set; }
}
