// Stand-in for the forecast web server, which is not served: starts SurfReportServer on
// 127.0.0.1. Command line: key=value settings, port=5080 and data=FOLDER (default: the Data
// folder beside the program).
using System;
using System.Threading;

namespace SurfReport
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5080;
            string data = null;
            foreach (string arg in args)
            {
                int equal = arg.IndexOf('=');
                string key = equal < 0 ? arg : arg.Substring(0, equal);
                string value = equal < 0 ? "" : arg.Substring(equal + 1);
                if (key == "port")
                    port = int.Parse(value);
                else if (key == "data")
                    data = value;
                else
                    Console.WriteLine($"Unknown setting {arg} (port=N, data=FOLDER)");
            }

            var server = new SurfReportServer();
            server.Start(port, data);
            Console.WriteLine($"Surf report server stand-in on {server.BaseUrl}/ (Ctrl+C stops it)");

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            server.Stop();
        }
    }
}
