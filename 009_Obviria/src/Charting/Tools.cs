using GenDrawing;
using System.IO;
using System.Linq;
using System.Net;
using Obviria.BusinessObjects;
using Obviria.Core;

namespace Obviria.Charting
{
    internal static class Tools
    {
        #region Downloading

        /// <summary>
        /// Download a file from the given url and returns a bitmap of the downloaded image
        /// </summary>
        /// <param name="url"></param>
        /// <returns>A GenBitmap</returns>
        internal static GenBitmap DownloadImage(string url)
        {
            // Any failure to download or decode gives null. The stream and the client are disposed
            // on every path.
            GenBitmap ret = null;
            WebClient webclient = new WebClient();
            Stream downStream = null;
            try
            {
                downStream = webclient.OpenRead(url);
                ret = GenBitmap.FromStream(downStream);
            }
            catch { }
            finally
            {
                if (downStream != null)
                    downStream.Dispose();
                if (webclient != null)
                    webclient.Dispose();
            }
            return ret;
        }

        #endregion
    }
}
