/*
 * One tide height at a date for a station, with a high-tide flag.
 */
using System;

namespace Obviria.BusinessObjects;

public class TideItem {

    public int FID { get; set;}
    public int TideStationFID { get; set;}
    public double Height { get; set; }
    public DateTime Date { get; set; }
    public bool HighTide { get; set; }
}
