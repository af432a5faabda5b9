/*
 * Returns a tile bitmap for a key, source and clipSea flag, trying the local disk cache first,
 * then the Azure DAL, then generating the tile on the spot. Any tile found after a cache miss is
 * written back to the disk cache. The disk cache and the Azure lookup are each controlled by a
 * switch, and both are on by default. Errors are logged and returned as a null bitmap rather than
 * thrown.
 */
using System;
using System.Linq;
using GenDrawing;
using Obviria.BusinessInterfaces;
using Obviria.BusinessObjects;
using Obviria.Charting;
using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.Charting
{
    class ChartTileUberProvider : Obviria.BusinessObjects.Interfaces.IChartTileUberProvider
    {
        private IChartTileAzureDAL _ChartTileAzureDAL;
        private IChartLandMasker _ChartLandMasker;
        private ChartTileDiskCache _ChartTileDiskCache;
        private bool _UseAzureAsSource;
        private bool _UseDiskCache;

        /// <summary>
        /// The land masker is optional, so it can be null when no binding exists for it.
        /// </summary>
        public ChartTileUberProvider(ChartTileDiskCache chartTileDiskCache, IChartTileAzureDAL chartTileAzureDAL, [Ninject.Optional] IChartLandMasker chartLandMasker)
        {
            _ChartTileDiskCache = chartTileDiskCache;
            _ChartLandMasker = chartLandMasker;
            _ChartTileAzureDAL = chartTileAzureDAL;
            _UseAzureAsSource = true;
            _UseDiskCache = true;
        }

        public bool UseAzureAsSource
        {
            get
            {
                return _UseAzureAsSource;
            }
            set
            {
                _UseAzureAsSource = value;
            }
        }

        public bool UseDiskCache
        {
            get
            {
                return _UseDiskCache;
            }
            set
            {
                _UseDiskCache = value;
            }
        }

        /// <summary>
        /// Reads only the disk cache. It returns null when the cache is off, the tile is missing,
        /// or LoadChartTile throws; the cache id is built from key and source only.
        /// </summary>
        public GenBitmap TryGetFromDiskCache(VirtualEarthTileKey key, ChartSource source, bool clipSea)
        {
            if (!UseDiskCache) return null;

            GenBitmap retVal;
            try
            {
                ChartTileId chartTileId = new ChartTileId { Key = key, Source = source };
                retVal = _ChartTileDiskCache.LoadChartTile(chartTileId);
            }
            catch
            {
                retVal = null;
            }
            return retVal;
        }

        public GenBitmap CreateTileBitmap(VirtualEarthTileKey key, ChartSource source, bool clipSea)
        {
            Logger.Info($"ChartTileUberProvider.CreateTileBitmap started for key {key.MapBoxKey}; source={source}, clipSea={clipSea}; Globals: UseAzureAsSource={this.UseAzureAsSource}; UseDiskCache={this.UseDiskCache}");

            GenBitmap retVal;
            try
            {
                ChartTileId chartTileId = new ChartTileId { Key = key, Source = source };
                if (UseDiskCache)
                {
                    retVal = _ChartTileDiskCache.LoadChartTile(chartTileId);
                    if (retVal != null)
                    {
                        Logger.Info("CreateTileBitmap : tile " + key.MapBoxKey + " got from cache");
                    }
                    else
                    {
                        Logger.Info("CreateTileBitmap : could not get tile " + key.MapBoxKey + " from cache");
                    }
                }
                else
                {
                    retVal = null;
                }

                if (retVal == null)
                {
                    // Level-0 tiles are never fetched from Azure or generated. Null is returned
                    // and nothing is written to the cache.
                    if (chartTileId.Key.Level == 0)
                    {
                        // too high level, everything should have been generated
                        // client should handle this
                        // no more actions
                        retVal = null;
                    }
                    else
                    {
                        if (UseAzureAsSource)
                        {
                            retVal = _ChartTileAzureDAL.Get(chartTileId.Source, clipSea, chartTileId.Key);
                            if (retVal != null)
                            {
                                Logger.Info("CreateTileBitmap : tile " + key.MapBoxKey + " got from AzureDAL.");
                            }
                            else
                            {
                                Logger.Info("CreateTileBitmap : could not get tile " + key.MapBoxKey + " from AzureDAL.");
                            }
                        }
                        if (retVal == null)
                        {
                            // The generator gets the land masker only when clipSea is true;
                            // otherwise it gets null.
                            IChartLandMasker icm = _ChartLandMasker;
                            if (!clipSea)
                            {
                                icm = null;
                            }
                            retVal = ChartTileGeneratorAndDownloaderTools.GenerateTileBitmap(chartTileId, icm);
                            if (retVal != null)
                            {
                                Logger.Info("CreateTileBitmap : tile " + key.MapBoxKey + " was created by ChartTileGeneratorAndDownloaderTools.");
                            }
                            else
                            {
                                Logger.Info("CreateTileBitmap : could not create tile " + key.MapBoxKey + " by ChartTileGeneratorAndDownloaderTools.");
                            }
                        }
                    }
                    // Write-back runs only after a cache miss. The IsInDiskCache check avoids
                    // rewriting a stored tile, and a failed save is only logged while the tile is
                    // still returned.
                    if (UseDiskCache)
                    {
                        if (retVal != null && !_ChartTileDiskCache.IsInDiskCache(chartTileId))
                        {
                            if (!_ChartTileDiskCache.SaveChartTile(chartTileId, retVal))
                            {
                                Logger.Error("Tile could be be saved in disk cache");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception along the chain gives null to the caller instead of propagating.
                Logger.Error("Exception in CreateTileBitmap for tile " + key.MapBoxKey, ex);
                retVal = null;
            }
            return retVal;
        }
    }
}
