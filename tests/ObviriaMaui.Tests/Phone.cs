using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using MauiHost;
using MELNERIO.Mobile.Business;
using Obviria.Core.Data;
using SkiaSharp;
using SurfReport;
using Xunit;

namespace ObviriaMaui.Tests
{
    /// <summary>
    /// One phone per process (the app keeps its state in statics): it boots once, as on a first
    /// launch, against a server that is down at first and then comes up; the boot's screens are
    /// kept for A1. The server stand-in answers from a copy of its data folder.
    /// </summary>
    public class Phone : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ObviriaMauiTests_" + Guid.NewGuid().ToString("N"));
        public readonly PhoneHost Host = new PhoneHost();
        public readonly SurfReportServer Server = new SurfReportServer();
        public readonly StringWriter Errors = new StringWriter();
        public readonly List<string> BootScreens = new List<string>();

        public string ServerData => Path.Combine(Root, "server");

        public Phone()
        {
            foreach (string file in Directory.GetFiles(SurfReportServer.DefaultDataFolder, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(ServerData, Path.GetRelativePath(SurfReportServer.DefaultDataFolder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            // Down: the port takes the first request and resets it once the splash listens to the boot.
            var down = new TcpListener(IPAddress.Loopback, 0);
            down.Start();
            int port = ((IPEndPoint)down.LocalEndpoint).Port;
            var firstRequest = down.AcceptTcpClientAsync();
            Host.Log = TextWriter.Synchronized(Errors);
            Host.Start($"server=http://127.0.0.1:{port}", "data=" + Path.Combine(Root, "phone"), "fps=5");
            var noConnection = typeof(Booter).GetField("DisplayNoConnectionRequested", BindingFlags.Instance | BindingFlags.NonPublic);
            BootScreens.Add(Until(s => s.StartsWith("Page Splash") && noConnection.GetValue(Magma.Booter) != null));
            for (int i = 0; i < 3; i++)
                Tap("v 1.0.0");                     // the troubleshooting sheet, after 3 s
            Assert.True(firstRequest.Wait(15000));
            firstRequest.Result.Client.LingerState = new LingerOption(true, 0);
            firstRequest.Result.Close();
            down.Stop();
            BootScreens.Add(Until(s => s.Contains("injoignable")));

            Server.Start(port, ServerData);
            Until(s => s.Contains("ActionSheet \"Troubleshooting\""));
            Tap("Passer en mode Debug");
            BootScreens.Add(Until(s => s.StartsWith("Page OnboardingPage")));
            Tap("Passer");
            BootScreens.Add(Until(s => s.StartsWith("Page ZonesPage")));
        }

        /// <summary>Polls the screen until condition holds; fails with the screen after timeout.</summary>
        public string Until(Func<string, bool> condition, int timeoutMs = 20000)
        {
            var watch = Stopwatch.StartNew();
            string screen;
            while (!condition(screen = Host.Show()))
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    Assert.Fail("Timed out; the screen shows:\n" + screen + "\nerrors:\n" + Errors);
                Thread.Sleep(100);
            }
            return screen;
        }

        /// <summary>Polls until condition holds (files that the app writes on its own threads).</summary>
        public void Until(Func<bool> condition, string what, int timeoutMs = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!Try(condition))
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    Assert.Fail("Timed out waiting for " + what + "; the screen shows:\n" + Host.Show());
                Thread.Sleep(100);
            }
        }

        static bool Try(Func<bool> condition)
        {
            try { return condition(); }
            catch (IOException) { return false; }
            catch (System.Xml.XmlException) { return false; }
        }

        public void Tap(string target)
        {
            string result = Host.Tap(target);
            if (result.StartsWith("no ") || result.StartsWith("nothing") || result.EndsWith("takes no tap"))
                Assert.Fail($"tap {target}: {result}\n{Host.Show()}");
        }

        /// <summary>Back to the zones page, the root, with no dialog or popup over it.</summary>
        public void Home()
        {
            for (int i = 0; i < 10 && !Host.Show().StartsWith("Page ZonesPage \"Ya du surf ?\" (navigation depth 1)"); i++)
            {
                Host.Back();
                Thread.Sleep(200);
            }
            Until(s => s.StartsWith("Page ZonesPage") && s.Contains("depth 1") && !s.Contains("Popup ") && Host.Dialogs.Open.Count == 0);
        }

        public string Preference(string name)
        {
            return XDocument.Load(Path.Combine(LocalFilesAndFolders.TemporaryFolder, "MELNERIO_Preferences.xml")).Root.Element(name)?.Value;
        }

        public List<int> FavoriteFids()
        {
            return XDocument.Load(Path.Combine(LocalFilesAndFolders.TemporaryFolder, "MELNERIO_Favorites.xml")).Root.Elements("Spot").Select(e => (int)e.Attribute("FID")).ToList();
        }

        /// <summary>The number of colours that `shot` counts on the canvas named name.</summary>
        public int ShotColours(string name)
        {
            var line = Host.Shot(Path.Combine(Root, "shots")).Split('\n').First(l => l.Contains(name + ".png"));
            return int.Parse(System.Text.RegularExpressions.Regex.Match(line, @"(\d+) colours").Groups[1].Value);
        }

        /// <summary>The colour at the centre of the canvas named name, as `shot` saves it.</summary>
        public SKColor ShotCentre(string name)
        {
            Host.Shot(Path.Combine(Root, "shots"));
            using (var bitmap = SKBitmap.Decode(Path.Combine(Root, "shots", name + ".png")))
                return bitmap == null ? SKColor.Empty : bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
        }

        public void Dispose()
        {
            Server.Stop();
            Host.Wait(500);                         // downloads under way end (and fail) before the folder goes
            try { Directory.Delete(Root, true); } catch (Exception) { }
        }
    }
}
