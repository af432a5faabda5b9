/*
 * Reports whether the internet is reachable, testing once by downloading a web page and caching
 * the outcome for the rest of the process.
 */
using System.Net;

namespace Obviria.Core.Data
{
    public static class InternetConnectionChecker
    {
        static bool? _IsConnectedToInternet;

        public static bool IsConnectedToInternet 
        {
            get
            {
                // Only the first read makes the request; later reads return the stored value, so a
                // later change in connectivity is not seen. Any exception, such as a network
                // failure, counts as not connected.
                if (!_IsConnectedToInternet.HasValue)
                {
                    try
                    {
                        WebClient webClient = new WebClient();
                        string test = webClient.DownloadString("http://google.com");
                        _IsConnectedToInternet = !string.IsNullOrEmpty(test);
                    }
                    catch
                    {
                        _IsConnectedToInternet = false;
                    }
                }
                return _IsConnectedToInternet.Value;
            }
        }
    }
}
