/*
 * Fills tile storage through IChartTileAzureDAL in two ways. ProduceTilesForMegaMenu gathers tile
 * keys for a fixed Europe box and for surf zones with FID 5 to 16, then adds every parent tile up
 * to level 0 and removes duplicates. It downloads each tile as a JPEG from a remote tile server
 * and stores it twice, first with clipSea true and then false, each copy with a one-year
 * expiration. ProduceTiles instead renders every tile of each level in a range with the land
 * masker, writes a JPEG copy to a local folder, and stores the bitmap for both clipSea values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using GenDrawing;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;
using Obviria.CoreGeo;

namespace Obviria.Charting
{
    /// <summary>
    /// Built by Ninject through the attributed constructor, which supplies the land masker and the
    /// tile DAL.
    /// </summary>
    public class ChartTileAzureProducer
    {
        private IChartLandMasker _ChartLandMasker;
        private IChartTileAzureDAL _ChartTileAzureDAL;

        [Ninject.InjectAttribute]
        public ChartTileAzureProducer(IChartLandMasker chartLandMasker, IChartTileAzureDAL chartTileAzureDAL)
        {
            _ChartLandMasker = chartLandMasker;
            _ChartTileAzureDAL = chartTileAzureDAL;
        }

        public void ProduceTilesForMegaMenu(bool oneMoreLevel)
        {
            // The surf zone DAL is resolved from the container here and not injected through the
            // constructor.
            var zones = MelnerioNinject.Get<ISurfZoneDAL>().All.Where(zone => zone.FID >= 5 && zone.FID <= 16).ToList();

            List<BoundingBox> zoneBoxes = new List<BoundingBox>();

            // The Europe box is added first, and the first flag below forces it to level 6
            // whatever level the fitting gives.
            var europeBox = BoundingBox.CreateFromPositionsAndCheck(new LatLon(55, -15), new LatLon(30, 25));
            zoneBoxes.Add(europeBox);

            foreach (var zone in zones)
            {
                zoneBoxes.Add(zone.BoundingBox);
            }

            List<VirtualEarthTileKey> keys = new List<VirtualEarthTileKey>();
            bool first = true;
            foreach (BoundingBox zoneBox in zoneBoxes)
            {
                LittleGeoView topLeftView = new LittleGeoView
                {
                    CanvasSize = new Size2D(900, 510)
                };
                // Fits the box into a 900×510 canvas. Flooring the fractional level rounds it
                // down, so 7.6 becomes 7, and oneMoreLevel then turns that into 8.
                topLeftView.CenterOnFitXY(zoneBox, LittleGeoView.ZoomType.ScaleToFit);

                int zoneLevel = (int)Math.Floor(topLeftView.Level);

                if (oneMoreLevel)
                {
                    zoneLevel++;
                }

                if (first)
                {
                    zoneLevel = 6;
                }
                first = false;


                List<VirtualEarthTileKey> zoneKeys = VirtualEarthTileKey.GetTileKeysFromBoundingBox(zoneBox, zoneLevel);
                keys.AddRange(zoneKeys);

                // The tile rectangle covered by the zone at its own level, from which the parent
                // tiles are derived.
                int minX = zoneKeys.Min(t => t.TileX);
                int maxX = zoneKeys.Max(t => t.TileX);
                int minY = zoneKeys.Min(t => t.TileY);
                int maxY = zoneKeys.Max(t => t.TileY);

                int downLevelsCount = 1;
                // Each level up halves the tile coordinates, so shifting by the number of levels
                // climbed gives the parent range. For example, x 68..71 at level 7 becomes 34..35
                // at level 6 and 17..17 at level 5, down to 0 at level 0.
                for (int l = zoneLevel - 1; l >= 0; l--)
                {
                    int minXl = minX >> downLevelsCount;
                    int maxXl = maxX >> downLevelsCount;
                    int minYl = minY >> downLevelsCount;
                    int maxYl = maxY >> downLevelsCount;

                    for (int tileX = minXl; tileX <= maxXl; tileX++)
                    {
                        for (int tileY = minYl; tileY <= maxYl; tileY++)
                        {
                            VirtualEarthTileKey tileKey = new VirtualEarthTileKey(tileX, tileY, l);
                            keys.Add(tileKey);
                        }
                    }
                    downLevelsCount++;
                }
            }
            // Overlapping zones and shared parent tiles produce repeated keys. Distinct removes
            // them using the default equality of VirtualEarthTileKey.
            keys = keys.Distinct().ToList();

            int done = 0;
            // The same downloaded image is stored in two passes: loop 0 stores it with clipSea
            // true, loop 1 with clipSea false.
            for (int loop = 0; loop < 2; loop++)
            {
                bool clipSea = (loop == 0);
                // first the undetailled tiles for MegaMenu
                foreach (var key in keys)
                {
                    string url = string.Format("http://services.arcgisonline.com/ArcGIS/rest/services/Canvas/World_Light_Gray_Base/MapServer/tile/{0}/{1}/{2}.jpg", key.Level, key.TileY, key.TileX);

                    Console.WriteLine(url);
                    using (WebClient webClient = new WebClient())
                    {
                        // The whole response is buffered in memory and rewound to position 0 so
                        // the DAL reads the image from its start.
                        MemoryStream memoryStream = new MemoryStream();
                        using (Stream stream = webClient.OpenRead(url))
                            stream.CopyTo(memoryStream);
                        memoryStream.Position = 0;
                        // The single & runs SetExpiration even when InsertOrUpdate fails. If
                        // either call returns false, the method throws and nothing here catches
                        // it, so the rest of the run stops.
                        if (!(_ChartTileAzureDAL.InsertOrUpdate(ChartSource.VirtualEarth5Modern, clipSea, key, memoryStream, "image/jpeg")
                            &
                           _ChartTileAzureDAL.SetExpiration(ChartSource.VirtualEarth5Modern, clipSea, key, new TimeSpan(365, 0, 0, 0))
                           ))
                        {
                            throw new Exception("DAL INSERT KO");
                        }
                    }

                    done++;
                }
            }
        }

        /// <summary>
        /// Any error while opening or decoding the stream gives null; the finally block disposes
        /// the stream and the client in every case.
        /// </summary>
        private static GenBitmap DownloadImage(string url)
        {
            GenBitmap wb = null;
            byte[] imageBytes = new byte[100000];
            WebClient webClient = new WebClient();
            Stream netStream = null;
            try
            {
                netStream = webClient.OpenRead(url);
                wb = GenBitmap.FromStream(netStream);
            }
            catch
            {
                wb = null;
            }
            finally
            {
                if (netStream != null)
                {
                    netStream.Dispose();
                }
                if (webClient != null)
                {
                    webClient.Dispose();
                }
            }
            return wb;
        }

        /// <summary>
        /// Outer loop over clipSea, so all levels are stored with clipSea true first and then all
        /// again with false. The first exception is logged by the catch below and ends the whole
        /// run.
        /// </summary>
        public void ProduceTiles(int minLevel, int maxLevel, ChartSource source)
        {
            try
            {
                for (int loop = 0; loop < 2; loop++)
                {
                    bool clipSea = (loop == 0);
                    for (int level = minLevel; level <= maxLevel; level++)
                    {
                        Logger.Debug("ProduceTiles Level : " + level);
                        // Level n is a 2^n by 2^n grid; for example, level 3 gives 8×8=64 tiles.
                        int resolution = (int)Math.Pow(2, level);
                        int count = 0;
                        int totalCount = resolution * resolution;

                        for (int x = 0; x < resolution; x++)
                        {
                            for (int y = 0; y < resolution; y++)
                            {
                                // Four tiles are skipped: level 6, row y=6, columns x 32 to 35.
                                // count only counts tiles that are processed, so it can end below
                                // totalCount.
                                if ((x != 32 || y != 6 || level != 6) && (x != 33 || y != 6 || level != 6) && (x != 34 || y != 6 || level != 6) && (x != 35 || y != 6 || level != 6))
                                {
                                    {
                                        Logger.Debug($"#TILE Tile ({x},{y}) - {count}/{totalCount}");
                                        count++;
                                        ChartTileId chartTileId = new ChartTileId()
                                        {
                                            Source = source,
                                            Key = new VirtualEarthTileKey(x, y, level),
                                        };
                                        // The bitmap is always generated with the land masker, in
                                        // both passes, so the same image is stored under both
                                        // clipSea values.
                                        using (var bmp = ChartTileGeneratorAndDownloaderTools.GenerateTileBitmap(chartTileId, _ChartLandMasker))
                                        {
                                            // The local copy uses the DAL's own path scheme, and
                                            // its directory is created before saving.
                                            string filePath = "c:\\removeme\\TILES\\" + _ChartTileAzureDAL.ParametersToPath(chartTileId.Source, clipSea, chartTileId.Key);
                                            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                                            bmp.Save(filePath, GenImageFormat.Jpeg);

                                            if (!_ChartTileAzureDAL.InsertOrUpdate(chartTileId.Source, clipSea, chartTileId.Key, bmp))
                                            {
                                                throw new Exception("DAL INSERT KO");
                                            }
                                        }
                                    }                                    
                                };
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
