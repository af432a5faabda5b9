/*
 * WEATHER_MODELS gives model FIDs in the order ComputeMixedWeather lets them win overlapping
 * dates.
 */
using System.Diagnostics;


namespace Obviria.BusinessObjects

{
    [DebuggerDisplay("{FID} {ModelName} {ModelProducer} InUse={InUse}")]
    public class DataModel
    {
        public static int[] WEATHER_MODELS = new int[] { 30, 32, 1 };// ICON d'abords
    }
}
