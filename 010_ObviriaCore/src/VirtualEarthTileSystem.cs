using System;
using System.Text;

namespace Obviria.Core
{
    /// <summary>
    /// Virtual Earth (Web Mercator) tile-system maths with fractional levels and float pixels.
    /// Pixel X is centred on the Greenwich meridian (x = 0 at longitude 0, callers add MapSize / 2
    /// to count from the map's left edge); pixel Y counts down from the map's top edge. Tiles are
    /// 256 pixels a side.
    /// </summary>
    public static class VirtualEarthTileSystem
    {
        private const double EarthRadius = 6378137;
        private const double MinLatitude = -85.05112878;
        private const double MaxLatitude = 85.05112878;

        /// <summary>
        /// Width and height of the whole map in pixels, 256 × 2^level.
        /// </summary>
        public static float MapSize(double levelOfDetail)
        {
            return (float)(256.0 * Math.Pow(2.0, levelOfDetail));
        }

        /// <summary>
        /// Number of tiles on a side of the map, 2^level.
        /// </summary>
        public static int TileMapSize(int levelOfDetail)
        {
            return 1 << levelOfDetail;
        }

        /// <summary>
        /// Metres on the ground covered by one pixel at this latitude.
        /// </summary>
        public static double GroundResolution(double latitude, double levelOfDetail)
        {
            latitude = Math.Min(Math.Max(latitude, MinLatitude), MaxLatitude);
            return Math.Cos(latitude * Math.PI / 180) * 2 * Math.PI * EarthRadius / MapSize(levelOfDetail);
        }

        public static void LatLongToPixelXY(double latitude, double longitude, double levelOfDetail, out float pixelX, out float pixelY)
        {
            latitude = Math.Min(Math.Max(latitude, MinLatitude), MaxLatitude);
            double sinLatitude = Math.Sin(latitude * Math.PI / 180);
            double mapSize = MapSize(levelOfDetail);
            double y = 0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI);
            pixelX = (float)(longitude / 360.0 * mapSize);
            pixelY = (float)(y * mapSize);
        }

        public static void PixelXYToLatLong(double pixelX, double pixelY, double levelOfDetail, out double latitude, out double longitude)
        {
            double mapSize = MapSize(levelOfDetail);
            double y = 0.5 - pixelY / mapSize;
            latitude = 90 - 360 * Math.Atan(Math.Exp(-y * 2 * Math.PI)) / Math.PI;
            longitude = 360 * pixelX / mapSize;
        }

        public static string TileXYToQuadKey(int tileX, int tileY, int levelOfDetail)
        {
            StringBuilder quadKey = new StringBuilder();
            for (int i = levelOfDetail; i > 0; i--)
            {
                char digit = '0';
                int mask = 1 << (i - 1);
                if ((tileX & mask) != 0)
                {
                    digit++;
                }
                if ((tileY & mask) != 0)
                {
                    digit++;
                    digit++;
                }
                quadKey.Append(digit);
            }
            return quadKey.ToString();
        }

        public static void QuadKeyToTileXY(string quadKey, out int tileX, out int tileY, out int levelOfDetail)
        {
            tileX = tileY = 0;
            levelOfDetail = quadKey.Length;
            for (int i = levelOfDetail; i > 0; i--)
            {
                int mask = 1 << (i - 1);
                switch (quadKey[levelOfDetail - i])
                {
                    case '0':
                        break;
                    case '1':
                        tileX |= mask;
                        break;
                    case '2':
                        tileY |= mask;
                        break;
                    case '3':
                        tileX |= mask;
                        tileY |= mask;
                        break;
                    default:
                        throw new ArgumentException("Invalid QuadKey digit sequence.");
                }
            }
        }
    }
}
