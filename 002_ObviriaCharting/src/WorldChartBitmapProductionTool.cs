/*
 * Maps between lat/lon and pixels on a square world chart built from VirtualEarthTileSystem tiles
 * at one level, and lists that level's tiles. Changing Level rebuilds the WorldChartLatitudeTable
 * that PixelToPos needs to turn pixel rows into latitudes. The x axis is derived by linear scaling
 * with longitude.
 */
using Obviria.Core;
using System;
using System.Collections.Generic;

namespace Obviria.Charting
{
    public class WorldChartBitmapProductionTool
    {
        public int Level 
        { 
            get
            {
                return this._Level;
            }
            // Setting the level rebuilds the latitude table, so PixelToPos always uses the current
            // level.
            set
            {
                this._Level = value;
                this._LatitudeTable = new WorldChartLatitudeTable(value);
            }
        }

        private int _Level;

        private WorldChartLatitudeTable _LatitudeTable;

        public WorldChartBitmapProductionTool()
        {
            this.Level = 2;
            // The results of these three conversions are discarded.
            PixelToPos(new Point2D(0, 256));
            PixelToPos(new Point2D(0, 257));
            PixelToPos(new Point2D(0, 512));
        }

        public Size2D Size
        {
            get
            {
                // In the VirtualEarth tile system the map size is 256 × 2^level, so level 2 gives
                // a 1024×1024 chart.
                int f = (int)VirtualEarthTileSystem.MapSize((double)this.Level);
                return new Size2D(f, f);
            }
        }

        public int NbTiles
        {
            get
            {
                // At level 2 there are 1024 / 256 = 4 tiles per side, and GetTileKeys yields 16
                // keys.
                return this.Size.Width/256;
            }
        }

        public Point2D PosToPixel(LatLon pos)
        {
            float pixx, pixy;
            VirtualEarthTileSystem.LatLongToPixelXY(pos.Latitude, pos.Longitude, Level, out pixx, out pixy);

            // Half the map width is added to the x pixel.
            int pix2x = (int)(pixx + VirtualEarthTileSystem.MapSize(this.Level) / 2);
            Point2D p = new Point2D(pix2x, (int)pixy);
            return p;
        }

        public LatLon PixelToPos(Point2D pix)
        {
            double lat = _LatitudeTable.PixYToLat(pix.Y);

            // The x axis is linear: pixel 0 maps to −0.5 × WorldLongitude, and the middle column
            // maps to longitude 0.
            double x = (pix.X / (double)this.Size.Width) - 0.5;
            x = (x * LatLon.WorldLongitude);

            LatLon c = new LatLon(lat, x);
            return c;
        }
        
        internal Point2D GetTilePositionInView(VirtualEarthTileKey tileKey)
        {
            // Tile keys from any other level are rejected, because their pixel positions would not
            // match this chart.
            if (tileKey.Level != Level)
            {
                throw new InvalidOperationException();
            }

            Point2D pointLayer = tileKey.TopLeftPixel;
            return pointLayer;
        }

        internal List<VirtualEarthTileKey> GetTileKeys()
        {
            List<VirtualEarthTileKey> tileKeys = new List<VirtualEarthTileKey>();
            // Keys are produced row by row, with column i varying fastest within each row j.
            for (int j = 0; j < NbTiles; j++)
            {
                for (int i = 0; i < NbTiles; i++)
                {
                    tileKeys.Add(new VirtualEarthTileKey(i, j, Level));
                }
            }
            return tileKeys;
        }
    }
}
