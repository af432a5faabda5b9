// Stand-in for the back-end's buoy manager (008's IBuoyManager), which is not served: one file a
// station in Buoys/ of the data folder (name, number, position and its hourly readings), the
// readings moved by whole hours so that the station's last one is this hour's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using ReefExplorer;

namespace SurfReport
{
    public class BuoyFiles : IBuoyManager
    {
        #region Fields
        private string _Folder;
        #endregion

        public BuoyFiles(string folder)
        {
            _Folder = folder;
        }

        /// <summary>
        /// The stations within maxDistance, nearest first.
        /// </summary>
        public List<BuoyStation> GetNearestCetmefStations(LatLon ll, Distance maxDistance)
        {
            var stations = new List<BuoyStation>();
            foreach (string file in Directory.GetFiles(_Folder, "*.json"))
            {
                var s = JObject.Parse(File.ReadAllText(file));
                var position = LatLon.FromLatLonDegree((double)s["LatitudeDegree"], (double)s["LongitudeDegree"]);
                if (ll.GetDistanceKmMinable(position) * 1000 <= maxDistance.DistanceMeter)
                    stations.Add(new BuoyStation((string)s["Name"], (string)s["Number"], (string)s["Number"], position));
            }
            return stations.OrderBy(s => ll.GetDistanceKmMinable(s.Position)).ToList();
        }

        /// <summary>
        /// Null when the station has no file.
        /// </summary>
        public BuoyData GetStationData(string number, bool cacheOnly)
        {
            string file = Path.Combine(_Folder, number + ".json");
            if (!File.Exists(file))
                return null;
            var data = new BuoyData() { Items = JObject.Parse(File.ReadAllText(file))["Items"].ToObject<List<BuoyDataItem>>() };
            DateTime last = data.Items.Max(item => item.Date);
            var shift = TimeSpan.FromHours(Math.Floor((DateTime.UtcNow - last).TotalHours));
            foreach (var item in data.Items)
                item.Date += shift;
            return data;
        }
    }
}
