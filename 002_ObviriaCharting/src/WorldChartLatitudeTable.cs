/*
 * Builds a table of vertical pixel fractions for latitudes −80 to just under 80 in 0.1-degree
 * steps, computed once at level 20. It then converts a pixel row at the document's level into a
 * latitude by searching the table and interpolating linearly. Working with fractions of the map
 * height lets one table serve any document level.
 */
using System;
using System.Linq;
using Obviria.Core;

namespace Obviria.Charting
{
    public class WorldChartLatitudeTable
    {
        const int InsideLevel =  20;
        const double MinLat = 80;
        const double DeltaLat = 0.1;

        private double[] PixTable;

        private int DocumentLevel { get; set; }

        public WorldChartLatitudeTable(int documentLevel)
        {
            this.DocumentLevel = documentLevel;
            // (80 + 80) / 0.1 = 1600 entries, covering latitudes −80 to 79.9.
            int count = (int)((80.0 + MinLat) / DeltaLat);
            PixTable = new double[count];
            Compute();
        }

        void Compute()
        {
            uint docW = (uint)VirtualEarthTileSystem.MapSize(InsideLevel);

            int ipixTable = 0;

            for (int i = 0; i < PixTable.Count(); i++)
            {
                float pixX, pixY;
                VirtualEarthTileSystem.LatLongToPixelXY(-80 + i * DeltaLat, 0, InsideLevel, out pixX, out pixY);
                // Stores the row as a fraction of the full map height, which is independent of
                // level.
                double perCentY = pixY/ (double)docW;
                PixTable[ipixTable++] = perCentY;
            }
        }

        public double PixYToLat(int pixY)
        {
            double docW = (double)VirtualEarthTileSystem.MapSize(DocumentLevel);
            double pixYPerCent = pixY / docW;
            int pixIndex = 0;
            // Finds the first entry that is at or below the pixel's fraction. If that is entry 0,
            // the lookup of pixIndex − 1 throws. If no entry matches, pixIndex equals the length
            // and the lookup throws as well.
            for(; pixIndex < PixTable.Count(); pixIndex++)
            {
                if (PixTable[pixIndex] <= pixYPerCent)
                {
                    break;
                }
            }
            double pixFraction2 = PixTable[pixIndex];
            double pixFraction1 = PixTable[pixIndex - 1];
            double lat2 = -80 + pixIndex * DeltaLat;
            double lat1 = lat2 - DeltaLat;
            // Interpolates linearly between the two neighbouring entries. With fractions of 0.60
            // and 0.59 and a pixel fraction of 0.595, a = 0.5, so the result lies halfway between
            // lat1 and lat2.
            double a = (pixFraction1 - pixYPerCent) / (pixFraction1 - pixFraction2);
            return lat1 + a * (lat2 - lat1);
        }
    }
}
