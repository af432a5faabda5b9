/*
 * One wind forecast point: a heading as an Angle, a force as a float, and a forecast time.
 */
using System;
using System.Diagnostics;
using Obviria.CoreUnits;


namespace Obviria.BusinessObjects;

[DebuggerDisplay("{ToDebugString()}")]
public class WindItem {

    private ReefExplorer.Angle _WindHeading;
    private float _Force;
    private DateTime _ForecastTime;

    public string ToDebugString() {
        // Force is treated as metres per second and printed in Beaufort.
        return $"{Core.DateTimeFormatter.FormatteForHuman(_ForecastTime, false, false)} {this.WindHeading.ToText(true, false, true, true)} {WindSpeed.FromMeterPerSecond(_Force).Beaufort} bft";
    }

    public ReefExplorer.Angle WindHeading {
        get => _WindHeading;
        set => _WindHeading = value;
    }

    public float Force {
        get => _Force;
        set => _Force = value;
    }

    public ReefExplorer.Speed Speed {
        // Computed on each read from Force, which is taken as metres per second.
        get => ReefExplorer.Speed.FromMeterSecond(this.Force);
    }

    public DateTime ForecastTime {
        get => _ForecastTime;
        set => _ForecastTime = value;
    }


    /// <summary>
    /// Leaves the heading, force and time at their default values.
    /// </summary>
    public WindItem() {

    }

    public WindItem(float windHeadingDegree, float force, DateTime forecastTime) {
        // The heading in degrees is converted to an Angle here.
        _WindHeading = ReefExplorer.Angle.FromDeg(windHeadingDegree);
        _Force = force;
        _ForecastTime = forecastTime;
    }


}
