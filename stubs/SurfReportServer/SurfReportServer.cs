// Stand-in for the forecast web server, which is not served: answers the URLs that the app builds
// (016 MELNERIOUrls and the pages' inline URLs) on 127.0.0.1, from the files of a data folder and
// from forecasts, buoy and water-temperature models that the project's own code makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.WebSite.MVC.Models;
using ReefExplorer;

namespace SurfReport
{
    public class SurfReportServer
    {
        #region Fields
        private HttpListener _Listener;
        private string _DataFolder;
        private string _ZonesAndSpots;
        private Dictionary<int, (SurfSpot Spot, string ShortName, int ZoneFid)> _Spots;
        #endregion

        /// <summary>
        /// The Data folder copied beside the program by the build.
        /// </summary>
        public static string DefaultDataFolder => Path.Combine(AppContext.BaseDirectory, "Data");

        public int Port { get; private set; }

        /// <summary>
        /// http://127.0.0.1:PORT, without the trailing slash (as Magma.ObviriaRootUrl).
        /// </summary>
        public string BaseUrl => $"http://127.0.0.1:{Port}";

        #region Start / Stop
        /// <summary>
        /// Reads the data folder and starts answering; port 0 takes a free port.
        /// </summary>
        public void Start(int port, string dataFolder = null)
        {
            _DataFolder = Path.GetFullPath(dataFolder ?? DefaultDataFolder);
            WaterTemperatureFiles.DataFolder = _DataFolder;
            _ZonesAndSpots = File.ReadAllText(Path.Combine(_DataFolder, "ZonesAndSpots.json"));
            _Spots = new Dictionary<int, (SurfSpot, string, int)>();
            foreach (JObject s in JObject.Parse(_ZonesAndSpots)["Spots"])
            {
                var spot = new SurfSpot()
                {
                    FID = (int)s["FID"],
                    SpotName = (string)s["Name"],
                    Position = LatLon.FromLatLonDegree((double)s["LatituteDegree"], (double)s["LongitudeDegree"]),
                    OffshoreWindFromWhichBlowing = Angle.FromDeg((double)s["OffshoreWindDirectionDegree"]),
                    TimeZoneIana = (string)s["TimeZoneIana"],
                    TimeZoneWindows = (string)s["TimeZoneId"],
                };
                _Spots[spot.FID] = (spot, (string)s["SpotID"], (int)s["ZoneFid"]);
            }

            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _Listener = new HttpListener();
            _Listener.Prefixes.Add(BaseUrl + "/");
            _Listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _Listener?.Close();
            _Listener = null;
        }

        async Task Listen()
        {
            var listener = _Listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Answer(context));
            }
        }
        #endregion

        #region Answers
        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                (int status, string type, byte[] body) = Route(request);
                response.StatusCode = status;
                if (body != null)
                {
                    response.ContentType = type;
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                response.StatusCode = 500;
            }
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {request.HttpMethod} {request.Url.PathAndQuery} {response.StatusCode}");
            response.Close();
        }

        (int, string, byte[]) Route(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath;
            var image = Regex.Match(path, @"^/Images/Zones/(\d+)\.png$");
            if (request.HttpMethod == "GET" && image.Success)
                return Image(Path.Combine(_DataFolder, "Images", "Zones", image.Groups[1].Value + ".png"), "image/png");
            if (request.HttpMethod == "GET" && path.Equals("/Surfometer/SurfometerTile", StringComparison.OrdinalIgnoreCase))
                return SurfometerTile(request);
            if (!path.StartsWith("/WebApi/", StringComparison.OrdinalIgnoreCase))
                return NotFound();
            string name = path.Substring("/WebApi/".Length);

            if (request.HttpMethod == "POST" && name.Equals("ContactSupport", StringComparison.OrdinalIgnoreCase))
                return ContactSupport(request);
            if (request.HttpMethod != "GET")
                return NotFound();
            if (name.Equals("ZonesAndSpots", StringComparison.OrdinalIgnoreCase))
                return Text(_ZonesAndSpots.Replace("{base}", BaseUrl), "application/json");

            if (!int.TryParse(request.QueryString["SpotId"], out int spotId) || !_Spots.TryGetValue(spotId, out var entry))
                return NotFound();
            switch (name.ToLowerInvariant())
            {
                case "surfspotdata":
                    return Text(new SpotForecast(entry.Spot).SurfSpotDataText(), "text/plain");
                case "wawtable":
                    return Text(new SpotForecast(entry.Spot).WAWTableJSon(), "application/json");
                case "spotdays":
                    return Text(new SpotForecast(entry.Spot).SpotDaysXml(entry.ShortName, $"{BaseUrl}/Images/Zones/{entry.ZoneFid}.png"), "text/xml");
                case "sunsetrise":
                    return Text(JsonConvert.SerializeObject(SunSetRiseWidgetViewModel.CreateFromSpot(entry.Spot)), "application/json");
                case "buoy":
                    return Json(BuoyWidgetViewModel.CreateFromSurfSpot(entry.Spot, new BuoyFiles(Path.Combine(_DataFolder, "Buoys"))));
                case "watertemperature":
                    return Json(WaterTemperatureWidgetViewModel.CreateFromSurfSpot(entry.Spot));
            }
            return NotFound();
        }

        /// <summary>
        /// The favourite's tile (PageZoneItemSpot): the spot's surfometer over NumberOfDays days;
        /// SkyOverlayColor and designAlexSample are not read.
        /// </summary>
        (int, string, byte[]) SurfometerTile(HttpListenerRequest request)
        {
            var query = request.QueryString;
            foreach (var entry in _Spots.Values)
            {
                if (entry.ShortName == query["SpotName"] && int.TryParse(query["Width"], out int width) && int.TryParse(query["Height"], out int height) && int.TryParse(query["NumberOfDays"], out int days))
                    return (200, "image/png", new SpotForecast(entry.Spot).SurfometerTilePng(width, height, days));
            }
            return NotFound();
        }

        /// <summary>
        /// Keeps the message in Messages/ of the data folder, one file each.
        /// </summary>
        (int, string, byte[]) ContactSupport(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var message = JObject.Parse(body);
            message["Plateform"] = request.QueryString["Plateform"];
            message["ReceivedUtc"] = DateTime.UtcNow;
            string folder = Path.Combine(_DataFolder, "Messages");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}-{Guid.NewGuid().ToString("N").Substring(0, 6)}.json");
            File.WriteAllText(file, message.ToString());
            // The app posts camelCase names (System.Net.Http.Json), so they are read either way.
            string Field(string name) => (string)message.GetValue(name, StringComparison.OrdinalIgnoreCase);
            Console.WriteLine($"Contact support from {Field("Name")} <{Field("Email")}>: {Field("Title")}: {Field("Message")} -> {file}");
            return Text("", "text/plain");
        }

        static (int, string, byte[]) Image(string path, string type)
        {
            return File.Exists(path) ? (200, type, File.ReadAllBytes(path)) : NotFound();
        }

        static (int, string, byte[]) Text(string text, string type)
        {
            return (200, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// A view model that the project's code could not make (no data) answers 404.
        /// </summary>
        static (int, string, byte[]) Json(object model)
        {
            return model == null ? NotFound() : Text(JsonConvert.SerializeObject(model), "application/json");
        }

        static (int, string, byte[]) NotFound()
        {
            return (404, null, null);
        }
        #endregion
    }
}
