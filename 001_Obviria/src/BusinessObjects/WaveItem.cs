/*
 * A forecast wave record for a spot: significant swell, two swell components and wind waves, each
 * with height, direction and period, plus forecast and production dates.
 */
using System;
using System.Diagnostics;

namespace Obviria.BusinessObjects;

[DebuggerDisplay("{ToDebugString()}")]
public class WaveItem {
    public struct Swell {
        public Swell(double height, double direction, double period) {
            Height = height;
            Direction = direction;
            Period = period;
        }

        public double Direction { get; set; }

        public double Height { get; set; }

        public double Period { get; set; }
    }

    public WaveItem() {

        // DataModelFID starts at -1 instead of the default 0, while FID and SpotFID stay 0.
        this.DataModelFID = -1;
    }

    public string ToDebugString()
    {
        // Each swell value is truncated, not rounded, to two decimals by scaling by 100, casting
        // to int and dividing by 100.0, so 1.239 shows as 1.23.
        return $"FID={FID} {Date} H={(int)(this.SignificantSwell.Height * 100) /100.0} Period={(int)(this.SignificantSwell.Period * 100) / 100.0} DIR={(int)(this.SignificantSwell.Direction * 100) / 100.0} DataModel={this.DataModelFID} Spot={this.SpotFID}";
    }


    public int FID { get; set; }

    public DateTime Date { get; set; }


    public Swell SignificantSwell { get; set; }

    public Swell Swell1 { get; set; }

    public Swell Swell2 { get; set; }

    public Swell WindWaves { get; set; }

    public DateTime Production { get; set; }

    public int SpotFID { get; set; }

    public int DataModelFID { get; set; }
}
