/*
 * One water temperature reading for a spot at a date; the debugger view shows it in Celsius.
 */
using System;
using System.Diagnostics;
using Obviria.CoreUnits;

namespace Obviria.BusinessObjects;

[DebuggerDisplay("{Temperature.Celcius}°C {FID} {Date} Spot = {SpotFID}")]
public class WaterTemperature {

    public int FID { get; set;}

    public DateTime Date { get; set; }

    public int SpotFID { get; set; }

    public Temperature Temperature { get; set; }

}
