/*
 * Supplies a tile bitmap by trying sources in order: the disk cache, then the Azure data layer,
 * then local generation or download. A tile obtained after a cache miss is written back to the
 * disk cache. Two flags, both true at construction, switch the cache step and the Azure step on or
 * off. Any exception is logged and turned into a null result.
 */
using GenDrawing;
using Ninject;
using System;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.Charting
{
    internal class ChartTileUberProvider
    {
        private IChartTileAzureDAL _ChartTileAzureDAL;
        private IChartLandMasker _ChartLandMasker;
        private ChartTileDiskCache _ChartTileDiskCache;

        private bool _UseAzureAsSource;
        private bool _UseDiskCache;


        public ChartTileUberProvider(ChartTileDiskCache chartTileDiskCache,
                                     IChartTileAzureDAL chartTileAzureDAL,
                                     [Optional] IChartLandMasker chartLandMasker)
        {
            _ChartTileDiskCache = chartTileDiskCache;
            _ChartLandMasker = chartLandMasker;
            _ChartTileAzureDAL = chartTileAzureDAL;
            _UseAzureAsSource = true;
            _UseDiskCache = true;
        }


        public bool UseAzureAsSource { get { return _UseAzureAsSource; } set { _UseAzureAsSource = value; } }
        public bool UseDiskCache { get { return _UseDiskCache; } set { _UseDiskCache = value; } }


        public GenBitmap CreateTileBitmap(VirtualEarthTileKey key, ChartSource source, bool clipSea)
        {
            Logger.Info($"ChartTileUberProvider.CreateTileBitmap started for key {key.MapBoxKey}; source={source}, clipSea={clipSea}; Globals: UseAzureAsSource={UseAzureAsSource}; UseDiskCache={UseDiskCache}");
            GenBitmap tileBitmap;
            try
            {
                // The cache id holds only key and source, so clipped and unclipped tiles for the
                // same key and source share one cache file.
                ChartTileId chartTileId = new ChartTileId() { Key = key, Source = source };

                if (UseDiskCache)
                {
                    tileBitmap = _ChartTileDiskCache.LoadChartTile(chartTileId);
                    if (tileBitmap != null)
                        Logger.Info("CreateTileBitmap : tile " + key.MapBoxKey + " got from cache");
                    else
                        Logger.Info("CreateTileBitmap : could not get tile " + key.MapBoxKey + " from cache");
                }
                else
                    tileBitmap = null;

                if (tileBitmap == null)
                {
                    // Level 0 tiles are never fetched or generated. The result stays null and
                    // nothing is cached.
                    if (chartTileId.Key.Level == 0)
                        tileBitmap = null;
                    else
                    {
                        if (UseAzureAsSource)
                        {
                            // clipSea is passed to the Azure lookup along with source and key,
                            // unlike the disk cache lookup.
                            tileBitmap = _ChartTileAzureDAL.Get(chartTileId.Source, clipSea, chartTileId.Key);
                            if (tileBitmap != null)
                                Logger.Info("CreateTileBitmap : tile " + key.MapBoxKey + " got from AzureDAL.");
                            else
                                Logger.Info("CreateTileBitmap : could not get tile " + key.MapBoxKey + " from AzureDAL.");

                        }
                        if (tileBitmap == null)
                        {
                            IChartLandMasker chartLandMasker = null;
                            // The masker is used only when clipping is requested; otherwise the
                            // downloaded tile is drawn whole.
                            if (clipSea)
                                chartLandMasker = _ChartLandMasker;
                            tileBitmap = ChartTileGeneratorAndDownloaderTools.GenerateTileBitmap(chartTileId, chartLandMasker);
                            if (tileBitmap != null)
                                Logger.Info("CreateTileBitmap : tile " + key.MapBoxKey + " was created by ChartTileGeneratorAndDownloaderTools.");
                            else
                                Logger.Info("CreateTileBitmap : could not create tile " + key.MapBoxKey + " by ChartTileGeneratorAndDownloaderTools.");
                        }
                    }
                    // This block is reached only after a cache miss. It saves a tile only when one
                    // was obtained and no file for it exists yet.
                    if (UseDiskCache)
                        if (tileBitmap != null)
                            if (!_ChartTileDiskCache.IsInDiskCache(chartTileId))
                                if (!_ChartTileDiskCache.SaveChartTile(chartTileId, tileBitmap))
                                    Logger.Error("Tile could be be saved in disk cache");

                }

            }
            catch (Exception e)
            {
                Logger.Error("Exception in CreateTileBitmap for tile " + key.MapBoxKey, e);
                tileBitmap = null;
            }

            return tileBitmap;
        }
    }

}
