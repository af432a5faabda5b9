/*
 * Runs a local Python FTP server (pyftpdlib) over a temporary folder and checks three directory
 * listers against it. The constructor fills the folder with a subdirectory, a 1234-byte file and a
 * year-old text file. It then picks a free port, starts the server and waits until the server
 * accepts connections. Dispose kills the server and deletes the folder. xunit creates a new
 * instance for each test, so each test gets its own folder and server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Obviria.Core.Data;
using Xunit;

namespace ObviriaCore.Tests
{
    /// <summary>
    /// C11: the FTP listers against a pyftpdlib server (Debian's python3-pyftpdlib) on 127.0.0.1,
    /// serving a temp folder to anonymous readers.
    /// </summary>
    public class FtpListingTests : IDisposable
    {
        /// <summary>
        /// A unique folder under the temp path, created as the instance is built.
        /// </summary>
        readonly string _Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        readonly Process _Server;
        readonly int _Port;

        public FtpListingTests()
        {
            Directory.CreateDirectory(Path.Combine(_Root, "gfs", "archive"));
            // 1234 zero bytes, the size the listers must report.
            File.WriteAllBytes(Path.Combine(_Root, "gfs", "gfs.t06z.grib2"), new byte[1234]);
            File.WriteAllText(Path.Combine(_Root, "gfs", "readme.txt"), "hi");
            // Older than six months: its listing line gives the year instead of the time.
            File.SetLastWriteTimeUtc(Path.Combine(_Root, "gfs", "readme.txt"), DateTime.UtcNow.Date.AddYears(-1).AddHours(12));

            // Port 0 lets the OS choose a free port; the listener is stopped at once so the server
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // apt installs pyftpdlib for the system python, which a python3 earlier on PATH may not see.
            string python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            var psi = new ProcessStartInfo(python, $"-m pyftpdlib -i 127.0.0.1 -p {_Port} -d \"{_Root}\"")
            {
                UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true,
            };
            // Both output streams are redirected and drained asynchronously with empty handlers,
            // so the server is not held up by a full pipe.
            _Server = Process.Start(psi);
            _Server.ErrorDataReceived += (s, e) => { };
            _Server.OutputDataReceived += (s, e) => { };
            _Server.BeginErrorReadLine();
            _Server.BeginOutputReadLine();
            // Polls up to about 100 times, 100 ms apart; the exception filter lets the
            // SocketException escape once retries run out or the server has exited, failing the
            // constructor.
            for (int i = 0; ; i++)
            {
                try
                {
                    // A successful connect ends the wait; the probe client is disposed at once.
                    using (new TcpClient("127.0.0.1", _Port)) break;
                }
                catch (SocketException) when (i < 100 && !_Server.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // The server is stopped and awaited before the folder it serves is deleted.
            _Server.Kill();
            _Server.WaitForExit();
            Directory.Delete(_Root, true);
        }

        [Fact]
        public void C11_FtpDirectoryListing()
        {
            var uri = new Uri($"ftp://127.0.0.1:{_Port}/gfs/");
            var lister3 = new FtpDirectoryLister3(uri);
            // Sorted by name so the indices are fixed: 0 the folder, 1 the grib file, 2 the
            // readme.
            var infos = lister3.GetFileInfos().OrderBy(i => i.Name).ToList();
            Assert.Equal(new[] { "archive", "gfs.t06z.grib2", "readme.txt" }, infos.Select(i => i.Name));
            Assert.True(infos[0].IsDirectory);
            Assert.Equal(1234, infos[1].Size);
            Assert.False(infos[1].IsDirectory);
            // The recent file's time is today in UTC.
            Assert.Equal(DateTime.UtcNow.Date, infos[1].CreationTime.Date);
            // The old file's listing line has no time of day, so it comes back as midnight a year
            // ago, not the noon it was set to.
            Assert.Equal(DateTime.UtcNow.Date.AddYears(-1), infos[2].CreationTime);
            // Contains ignores case here: "GRIB2" finds the ".grib2" file.
            Assert.True(lister3.Contains("GRIB2"));
            Assert.False(lister3.Contains("t12z"));

            // Given the current year, this lister returns the recent file's time within five
            // minutes of now, and the old file as midnight a year ago.
            var lister2 = new FtpDirectoryLister2(uri, DateTime.UtcNow.Year);
            var grib = lister2.GetFileInfos().Single(i => i.Name == "gfs.t06z.grib2");
            Assert.Equal(1234, grib.Size);
            Assert.True(Math.Abs((grib.CreationTime - DateTime.UtcNow).TotalMinutes) < 5);
            Assert.Equal(DateTime.UtcNow.Date.AddYears(-1), lister2.GetFileInfos().Single(i => i.Name == "readme.txt").CreationTime);

            // The string form keeps the port (the Uri form drops it).
            var lister = new FtpDirectotyLister($"ftp://127.0.0.1:{_Port}/gfs/");
            Assert.True(lister.Contains("readme"));
            Assert.False(lister.Contains("t12z"));

            // A folder that does not exist yields an empty list rather than an exception.
            Assert.Empty(new FtpDirectoryLister3(new Uri($"ftp://127.0.0.1:{_Port}/missing/")).GetFileInfos());
        }
    }
}
