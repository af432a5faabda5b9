// Stand-in for the back-end's water-temperature store (001's IWaterTemperatureDAL), which is not
// served: the readings of a spot's zone in WaterTemperatures/<zone FID>.json of the data folder,
// moved by whole days so that the first one falls 7 days before today. Bound by Module.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.CoreUnits;
using Obviria.DAL;

namespace SurfReport
{
    public class WaterTemperatureFiles : IWaterTemperatureDAL
    {
        /// <summary>
        /// The server's data folder, set by SurfReportServer.Start (Ninject builds this DAL).
        /// </summary>
        public static string DataFolder;

        /// <summary>
        /// The last reading at or before aboutDate; empty when there is none.
        /// </summary>
        public Temperature GetWaterTemperature(int surfSpotFID, DateTime aboutDate)
        {
            var before = Readings(surfSpotFID).Where(r => r.Item1 <= aboutDate).ToList();
            return before.Count == 0 ? Temperature.Empty : before.Last().Item2;
        }

        public List<Tuple<DateTime, Temperature>> GetWaterTemperatures(int surfSpotFID, DateMinMax period)
        {
            return Readings(surfSpotFID).Where(r => r.Item1 >= period.Min && r.Item1 <= period.Max).ToList();
        }

        List<Tuple<DateTime, Temperature>> Readings(int surfSpotFID)
        {
            var spot = JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "ZonesAndSpots.json")))["Spots"].FirstOrDefault(s => (int)s["FID"] == surfSpotFID);
            string file = Path.Combine(DataFolder, "WaterTemperatures", spot?["ZoneFid"] + ".json");
            if (spot == null || !File.Exists(file))
                return new List<Tuple<DateTime, Temperature>>();
            var readings = JArray.Parse(File.ReadAllText(file)).Select(r => Tuple.Create((DateTime)r["Date"], Temperature.FromCelcius((float)r["Celcius"]))).OrderBy(r => r.Item1).ToList();
            TimeSpan shift = DateTime.UtcNow.Date.AddDays(-7) - readings[0].Item1.Date;
            return readings.Select(r => Tuple.Create(r.Item1 + shift, r.Item2)).ToList();
        }

        public void DeleteAllBefore(DateTime date) => throw new NotSupportedException();
        public WaterTemperature GetFromDb(DateTime date, int spotFID) => throw new NotSupportedException();
        public bool InsertOrUpdate(List<WaterTemperature> waterTemps) => throw new NotSupportedException();
    }
}
