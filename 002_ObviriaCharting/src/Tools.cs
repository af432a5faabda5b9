/*
 * Two bitmap helpers for the charting code. One repaints blue-dominant pixels in place. The other
 * downloads an image from a URL and returns null on any failure.
 */
using System.IO;
using System.Net;
using GenDrawing;
using Obviria.CoreGeo;
using Obviria.Core;

namespace Obviria.Charting
{
    static class Tools
    {
        internal static void RemoveSea(GenBitmap genBitmap, float seuil, GenColor color)
        {
            for (int j = 0; j < genBitmap.Size.Height; j++)
            {
                for (int i = 0; i < genBitmap.Size.Width; i++)
                {
                    var c = genBitmap.GetPixel(i, j);
                    // A pixel is replaced when its blue channel exceeds both red/seuil and
                    // green/seuil. With seuil 1.2, the pixel (100, 100, 90) gives thresholds of
                    // 83, so 90 passes and the pixel is replaced.
                    if (c.B > (byte)(c.R/seuil) && c.B > (byte)(c.G/seuil))
                    {
                        genBitmap.SetPixel(i, j, color);
                    }
                }
            }
        }


        internal static GenBitmap DownloadImage(string url)
        {
            GenBitmap image = null;
            WebClient wc = new WebClient();

            Stream mapStream = null;

            // Any error in opening or decoding is swallowed, so callers must expect null.
            try
            {
                mapStream = wc.OpenRead(url);
                image = GenBitmap.FromStream(mapStream);
            }
            catch
            {

            }
            finally
            {
                // The stream and the client are disposed whether or not the download succeeded.
                if (mapStream != null)
                {
                    mapStream.Dispose();
                }
                if(wc != null)
                {
                    wc.Dispose();
                }
            }
            return image;
        }
    }
}
