using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using MELNERIO.Mobile.Business;

namespace Obviria.Core.Network
{
    /// <summary>
    /// HTTP GET that keeps each body, by URI, in a cache folder, so what was downloaded once can be
    /// read back offline.
    /// </summary>
    public class HttpDownloader
    {
        static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(15);

        string _CacheFolder;

        public HttpDownloader(string cacheFolder)
        {
            _CacheFolder = cacheFolder;
        }

        /// <summary>
        /// Downloads uri, or reads it from the cache first when cacheFirst is set; when the
        /// download fails, gives the cached body if cacheOnFailure is set, else null.
        /// </summary>
        public HttpDownloaderResult GetFile(Uri uri, bool cacheFirst, bool cacheOnFailure)
        {
            HttpDownloaderResult result = cacheFirst ? GetFileFromCache(uri) : null;
            if (result != null)
                return result;
            try
            {
                return GetFileFromHttp(uri, -1);
            }
            catch (Exception ex)
            {
                MobileLogger.LogError("HttpDownloader.GetFile " + uri + " : " + ex.Message);
                return cacheOnFailure ? GetFileFromCache(uri) : null;
            }
        }

        /// <summary>
        /// The body last downloaded for uri, or null.
        /// </summary>
        public HttpDownloaderResult GetFileFromCache(Uri uri)
        {
            string path = CachePath(uri);
            if (!File.Exists(path))
                return null;
            return new HttpDownloaderResult(new MemoryStream(File.ReadAllBytes(path)));
        }

        /// <summary>
        /// Downloads uri and keeps the body in the cache. timeoutMilliseconds -1 takes the default
        /// timeout. Throws HttpRequestException when the server can't be reached or answers an error.
        /// </summary>
        public HttpDownloaderResult GetFileFromHttp(Uri uri, int timeoutMilliseconds)
        {
            using (var client = new HttpClient() { Timeout = timeoutMilliseconds < 0 ? DefaultTimeout : TimeSpan.FromMilliseconds(timeoutMilliseconds) })
            using (var response = client.GetAsync(uri).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                Directory.CreateDirectory(_CacheFolder);
                File.WriteAllBytes(CachePath(uri), body);
                return new HttpDownloaderResult(new MemoryStream(body));
            }
        }

        string CachePath(Uri uri)
        {
            string key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(uri.AbsoluteUri)));
            return Path.Combine(_CacheFolder, key + ".httpcache");
        }
    }
}
