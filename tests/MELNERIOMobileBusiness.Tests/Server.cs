/*
 * Builds a shared test fixture: a temporary root that also serves as $HOME, a loopback HTTP server
 * answering the app's WebApi paths from an in-memory route table, and one boot of the app against
 * it. The constructor's order matters. The root URL is set before the resources, because the zone
 * image URLs embed it. The listener starts before the boot, and the preferences, the one-shot 503
 * and the event counters are all in place before `Magma.Booter.Start()` runs. Tests then read the
 * counters, flags and saved preferences, and may stop or restart the listener with `Down` and
 * `Up`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MELNERIO.Mobile.Business;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.WebSite.MVC.Models;
using Obviria.WidgetImageFactory;
using Obviria.WidgetModels;
using Xunit;

// Magma, LocalFilesAndFolders and MobileLogger are process-wide: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELNERIOMobileBusiness.Tests
{
    /// <summary>
    /// Every test class in the "Magma" collection shares one `Server`, built once before the first
    /// of them runs and disposed after the last.
    /// </summary>
    [CollectionDefinition("Magma")]
    public class MagmaCollection : ICollectionFixture<Server> { }

    /// <summary>
    /// A temporary root (also $HOME: MobileLogger writes in its Documents), a small HTTP server on 127.0.0.1
    /// serving the app's WebApi resources, and the first boot of the app against it: the zones
    /// answer 503 once, the preferences hold launch 4 and the startup spot under an old FID.
    /// </summary>
    public class Server : IDisposable
    {
        /// <summary>
        /// Midnight of the current UTC day, the base of every date served: forecast days, hourly
        /// items and the tide day list.
        /// </summary>
        public static readonly DateTime Today = DateTime.UtcNow.Date;
        /// <summary>
        /// Sunrise and sunset are built from this value as 08:30 and 17:15.
        /// </summary>
        public static readonly DateTime LocalToday = DateTime.SpecifyKind(Today, DateTimeKind.Unspecified);   // the spot's clock
        public readonly string Root = Path.Combine(Path.GetTempPath(), "MELNERIOMobileTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Keyed by the request's absolute path; a path with no entry is answered 503. It is also
        /// the lock that guards `FailuresToServe`.
        /// </summary>
        public readonly Dictionary<string, byte[]> Routes = new Dictionary<string, byte[]>();
        /// <summary>
        /// Each request, whatever its path, uses up one failure before any route is looked up.
        /// </summary>
        public int FailuresToServe;             // next requests answered 503
        /// <summary>
        /// Incremented by the booter event handlers hooked up in the constructor, so each one
        /// counts how many times its event fired during the boot.
        /// </summary>
        public int NoConnectionRaised, HideRaised, PreferencesLoadedRaised;
        /// <summary>
        /// Set by the start-up action and its dispatcher; the first holds whether spot, zone and
        /// favorites were loaded when the action ran.
        /// </summary>
        public bool ActionRanAfterLoad, ActionDispatched;
        /// <summary>
        /// The preferences as read back once `Start` has completed, to compare with the launch
        /// number 4 and the FID 900 written before it.
        /// </summary>
        public Preferences SavedAfterBoot;
        int _Port;
        HttpListener _Listener;

        public Server()
        {
            // Environment.SpecialFolder.MyDocuments resolves under $HOME on Unix, so this folder
            // must exist before HOME points here.
            Directory.CreateDirectory(Path.Combine(Root, "Documents"));     // MyDocuments, where MobileLogger writes
            Environment.SetEnvironmentVariable("HOME", Root);
            LocalFilesAndFolders.Initialize(Root);
            _Port = FreePort();
            // Must be set before `MakeResources`, whose zone image URLs are built from it.
            Magma.ObviriaRootUrl = "http://127.0.0.1:" + _Port;
            MakeResources();
            Up();

            // FID 900 appears as an OldFID in the served migration mapping, paired with NewFID
            // 1293.
            PreferencesDAL.WritePreferences(new Preferences() { LaunchNumber = 4, StartupSurfSpotFID_v22 = 900 });
            // Set only now, so the single 503 falls on the boot's first request.
            FailuresToServe = 1;
            Magma.Booter.PreferencesLoaded += () => PreferencesLoadedRaised++;
            Magma.Booter.DisplayNoConnectionRequested += () => NoConnectionRaised++;
            Magma.Booter.HideNoConnectionRequested += () => HideRaised++;
            // The dispatcher records that it was used and then runs the action on the calling
            // thread.
            Magma.Booter.LaunchActionWhenStarted(() => ActionRanAfterLoad = Magma.AreSpotAndZoneLoaded && Magma.Favorites != null, a => { ActionDispatched = true; a(); });
            // Blocks until the whole boot has finished, so every test starts from the state it
            // left behind.
            Magma.Booter.Start().Wait();
            // Read after the boot so that any preference writes made during it are included.
            SavedAfterBoot = PreferencesDAL.ReadPreferences();
        }

        void MakeResources()
        {
            var zones = new ZoneAndSpotDataJSon()
            {
                Zones = new List<SurfZoneJSon>() {
                    new SurfZoneJSon() { FID = 11, Name = "Landes", ImageUrl = Magma.ObviriaRootUrl + "/img/landes.png", DefaultSurfSpotFID = 1292 },
                    new SurfZoneJSon() { FID = 12, Name = "Pays Basque", ImageUrl = Magma.ObviriaRootUrl + "/img/basque.png", DefaultSurfSpotFID = 1300 } },
                Spots = new List<SurfSpotJSon>() {
                    Spot(1292, "Labenne", 11, "Labenne"), Spot(1293, "Les Estagnots", 11, "Seignosse"), Spot(1300, "Grande Plage", 12, "Biarritz") },
                MigrationMapping = new List<SurfSpotMigrationMappingJSon>() {
                    new SurfSpotMigrationMappingJSon() { OldFID = 900, NewFID = 1293 },
                    new SurfSpotMigrationMappingJSon() { OldFID = 901, NewFID = 777 } },   // 777: a spot since removed
            };
            // Uses the same serializer the app reads with, so the JSON shape matches the `JSon`
            // types.
            Routes["/WebApi/ZonesAndSpots"] = Encoding.UTF8.GetBytes(ObviriaJSonSerializer.Serialize(zones));

            // The forecast of a spot: SurfSpotData text, day XML, hour table, sunrise and sunset.
            var text = new MemoryStream();
            // A UTF-8 encoding without a BOM keeps the served bytes starting with the data itself.
            // Disposing the writer flushes it into `text`; `ToArray` still works on a closed
            // `MemoryStream`.
            using (var writer = new StreamWriter(text, new UTF8Encoding(false)))
                SurfSpotDataSerializer2000.WriteSurfSpotData(SurfSpotData.Create7DummyDays(Today), writer);
            Routes["/WebApi/SurfSpotData"] = text.ToArray();
            Routes["/WebApi/SpotDays"] = Encoding.UTF8.GetBytes(DaysXml);
            Routes["/WebApi/WAWTable"] = Encoding.UTF8.GetBytes(WawTable().ToJSon());
            Routes["/WebApi/SunSetRise"] = Encoding.UTF8.GetBytes(ObviriaJSonSerializer.Serialize(
                new SunSetRiseWidgetViewModel() { SunRise = LocalToday.AddHours(8.5), SunSet = LocalToday.AddHours(17.25) }));
        }

        /// <summary>
        /// `SpotID` is the name in lower case. `SpotAndCityNameAreSame` is true only for Labenne,
        /// where the name and the city match.
        /// </summary>
        static SurfSpotJSon Spot(int fid, string name, int zone, string city) => new SurfSpotJSon()
        {
            FID = fid, Name = name, SpotID = name.ToLowerInvariant(), ZoneFid = zone, City = city, Country = "France",
            LatituteDegree = 43.6, LongitudeDegree = -1.45, OffshoreWindDirectionDegree = 90,
            TimeZoneIana = "Europe/Paris", TimeZoneId = "Romance Standard Time", SpotAndCityNameAreSame = name == city,
        };

        /// <summary>
        /// Day 0 with its tides, day 1 leaving the tides out, day 2 without an image (dropped).
        /// </summary>
        public static string DaysXml =>
            "<Spot><SpotShortName>labenne</SpotShortName><Days>" +
            $"<Day><DayNumber>0</DayNumber><DayDateUTC>{Today.ToFileTimeUtc()}</DayDateUTC><ImageUrl>d0.png</ImageUrl>" +
            "<HighTide1>06:12</HighTide1><HighTide2>18:40</HighTide2><LowTide1>00:05</LowTide1><LowTide2>12:30</LowTide2>" +
            "<Coefficient>87</Coefficient><Stars>2</Stars><Comment>Belles conditions</Comment></Day>" +
            $"<Day><DayNumber>1</DayNumber><DayDateUTC>{Today.AddDays(1).ToFileTimeUtc()}</DayDateUTC><ImageUrl>d1.png</ImageUrl><Stars>0</Stars><Comment>Flat</Comment></Day>" +
            $"<Day><DayNumber>2</DayNumber><DayDateUTC>{Today.AddDays(2).ToFileTimeUtc()}</DayDateUTC></Day>" +
            "</Days></Spot>";

        /// <summary>
        /// Two days of 24 hourly items, 48 in all, each with the same swell, wind and temperature.
        /// </summary>
        static WAWTableViewModel WawTable()
        {
            var days = new List<WAWDay>();
            for (int d = 0; d < 2; d++)
            {
                var day = new WAWDay { DayDate = new SuperDate(Today.AddDays(d), SuperTimeZone.Utc), Comment = "Titre\n\nLigne", NbStars = 1, Items = new List<WAWItem>() };
                for (int h = 0; h < 24; h++)
                {
                    // The hour offset runs across both days: day 1, hour 5 gives Today + 29 h.
                    DateTime date = Today.AddHours(24 * d + h);
                    day.Items.Add(new WAWItem { Date = date, Swell = new SwellItem(1.5f, 280, 12, 0, 0.4f, 200, 6, 0, Today, date, 3),
                        Weather = new WeatherItem { Date = date, DataModelFID = 1, VentU = 3, Temperature = 18 }, WindBeaufort = 2 });
                }
                days.Add(day);
            }
            // Tied to spot 1292 (Labenne), the zone 11 default spot.
            return new WAWTableViewModel(days) { Spot = new MiniSurfSpot { FID = 1292, TimeZoneIana = "Europe/Paris" } };
        }

        #region The listener
        /// <summary>
        /// Binding port 0 lets the OS pick a free loopback port. The port is read back and the
        /// socket released so that `HttpListener` can bind it.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Can be called again after `Down`: each call creates a new listener on the same port.
        /// </summary>
        public void Up()
        {
            _Listener = new HttpListener();
            _Listener.Prefixes.Add($"http://127.0.0.1:{_Port}/");
            _Listener.Start();
            // The loop keeps its own listener, so a later `Up` that replaces `_Listener` leaves
            // this loop tied to the old one.
            var listener = _Listener;
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // `GetContextAsync` throws once the listener is closed; that is the only way
                    // out of the loop.
                    try { context = await listener.GetContextAsync(); }
                    catch { return; }
                    byte[] body = null;
                    // The decrement and the lookup share a lock with anyone changing `Routes`. A
                    // request that spends a failure never reaches the table.
                    lock (Routes)
                        if (FailuresToServe > 0)
                            FailuresToServe--;
                        else
                            Routes.TryGetValue(context.Request.Url.AbsolutePath, out body);
                    context.Response.StatusCode = body == null ? 503 : 200;
                    if (body != null)
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    // Closing sends the response. A 503 goes out with an empty body.
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Nothing listens on the port any more: connections are refused.
        /// </summary>
        public void Down()
        {
            // Ends the loop in `Up` through the exception from `GetContextAsync`.
            _Listener.Close();
        }
        #endregion

        public void Dispose()
        {
            // The listener may already be closed by `Down`, and the delete may fail on files still
            // held open, so both errors are ignored.
            try { _Listener.Close(); } catch { }
            try { Directory.Delete(Root, true); } catch { }
        }
    }
}
