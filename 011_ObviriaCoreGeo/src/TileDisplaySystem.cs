/*
 * Keeps a cache of tiles keyed by VirtualEarthTileKey for the area and level of a LittleGeoView,
 * loading missing tiles through a caller-supplied delegate. GetTotalKeys builds the wanted set:
 * the download level and every coarser level down to 0, each over a wider bounding box and sorted
 * by closeness to the view centre. GetTilesToDownload keeps the wanted keys not yet cached, which
 * LoadNext or LoadAll then load into TileCache. GetTilesToDraw maps each key at the view's own
 * level to itself or its nearest cached ancestor, and DisposeUnusedTiles removes and disposes
 * cached tiles outside the wanted set.
 */
using Obviria.Core;
using GenDrawing;
using Obviria.Core.FileSystem;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Obviria.Core.Data;

namespace Obviria.CoreGeo
{
    public class TileDisplaySystem<TileData> : IDisposable
         where TileData : IDisposable
    {
        ConcurrentDictionary<VirtualEarthTileKey, IndexedTileData> TileCache = new ConcurrentDictionary<VirtualEarthTileKey, IndexedTileData>();

        LittleGeoView LittleGeoView;

        CreateLoadDataDelegate LoadData;

        /// <summary>
        /// Levels subtracted from the view level when GetTotalKeys picks the download level.
        /// </summary>
        private float _Overzoom;

        public delegate TileData CreateLoadDataDelegate(VirtualEarthTileKey key);

        public TileDisplaySystem(LittleGeoView littleGeoView, CreateLoadDataDelegate loadDataDelegate, float overzoom = 0)
        {
            LoadData = loadDataDelegate;
            this.LittleGeoView = littleGeoView;
            _Overzoom = overzoom;
        }
        public void Dispose()
        {
            if (TileCache != null)
            {
                foreach (var value in TileCache.Values)
                {
                    value.Dispose();
                }
            }
            TileCache = null;
            LoadData = null;
            LittleGeoView = null;
        }

        private List<VirtualEarthTileKey> GetBaseKeys()
        {
            // The view level is rounded up here, so level 12.3 asks for level-13 keys.
            return VirtualEarthTileKey.GetTileKeysFromBoundingBox(LittleGeoView.BoundingBox, (int)Math.Ceiling(LittleGeoView.Level));
        }


        [System.Diagnostics.DebuggerDisplay("ITD {Key}")]
        public class IndexedTileData : IDisposable
        {
            public VirtualEarthTileKey Key;
            public TileData Data;

            public void Dispose()
            {
                if (Data != null)
                {
                    Data.Dispose();
                }
                this.Data = default(TileData);
                // The key is reset to (-1, -1, -1) once the tile is disposed.
                this.Key= new VirtualEarthTileKey(-1, -1, -1);
            }
        }

        public List<IndexedTileData> GetTilesToDraw()
        {


            List<VirtualEarthTileKey> tilesToDraw = GetBaseKeys();
            List<VirtualEarthTileKey> feed = new List<VirtualEarthTileKey>();
            // Several keys can fall back to the same cached parent; the recursion adds that parent
            // only once.
            foreach (var item in tilesToDraw)
            {
                RecursiveGetTilesToDraw(item, feed);
            }

            //does not need to verify if these are loaded, it is verified in the function

            List<IndexedTileData> ret = new List<IndexedTileData>();
            foreach (var item in feed)
            {
                // Every key in feed was found in TileCache during the recursion.
                ret.Add(TileCache[item]);

            }


            return ret;

        }



        public void LoadNext()
        {
            
            List<VirtualEarthTileKey> tilesToDownload = GetTilesToDownload();
            if (tilesToDownload.Count > 0)
            {
                // The first key is the one nearest the view centre at the finest download level,
                // because GetTotalKeys lists that level first.
                TileData data = LoadData(tilesToDownload.First());
                IndexedTileData idata = new IndexedTileData() { Data = data, Key = tilesToDownload.First() };
                this.TileCache[tilesToDownload.First()] = idata;

            }
        }

        public void LoadAll()
        {
            var tilesToDownload = GetTilesToDownload();
            foreach (var tile in tilesToDownload)
            {
                TileData data = LoadData(tile);
                IndexedTileData idata = new IndexedTileData() { Data = data, Key = tile };
                this.TileCache[tile] = idata;
            }
        }

        private List<VirtualEarthTileKey> GetTotalKeys()
        {
            List<VirtualEarthTileKey> ret = new List<VirtualEarthTileKey>();

            var lv = this.LittleGeoView.Level;
            var overzoom = _Overzoom;

            // Rounds the level to the nearest whole level, minus overzoom: 12.3 gives 12, 12.7
            // gives 13. With level 0 and overzoom 1 this is -1, the loop never runs and no key is
            // wanted.
            int dlLevel = (int)Math.Ceiling(lv - 0.5 - overzoom);


            var bbox = this.LittleGeoView.BoundingBox;

            for (int i = dlLevel; i >= 0; i--)
            {
                // Coarser levels cover a wider area: the factor is 0.5 at dlLevel, 1 one level up,
                // 2 two levels up.
                var factor = Math.Pow(2, (dlLevel - i)) / 2.0;

                 var ct = VirtualEarthTileKey.GetTileKeysFromBoundingBox(bbox.Enlarge(factor), i);

                // Sorts by the sum of latitude and longitude differences between each tile's
                // position and the view centre, nearest first.
                ct = ct.OrderBy(tile => Math.Abs(VirtualEarthTileKey.TileKeyToPos(tile).Latitude - LittleGeoView.Center.Latitude) + Math.Abs(VirtualEarthTileKey.TileKeyToPos(tile).Longitude - LittleGeoView.Center.Longitude)).ToList() ;


                ret.AddRange(ct);
            }



            return ret;
            
        }

        public void DisposeUnusedTiles()
        {
            try
            {
                var wantedKeys = GetTotalKeys();

                var removeList = new List<IndexedTileData>();
                // wantedKeys is a list, so each Contains check scans it linearly.
                foreach (var item in TileCache)
                {
                    if (!wantedKeys.Contains(item.Key))
                    {
                        removeList.Add(item.Value);
                    }
                }

                // A removed entry is disposed only after TryRemove succeeds; if it fails, the entry
                // is already gone from the cache and is dropped from the list.
                while (removeList.Count > 0)
                {
                    var toDispose = removeList.First();

                    IndexedTileData ret;
                    if (TileCache.TryRemove(toDispose.Key,out ret))
                    {
                        toDispose.Dispose();
                        removeList.RemoveAt(0);
                    }
                    else
                    {
                        System.Diagnostics.Debugger.Break();
                        removeList.RemoveAt(0);
                    }

                   
                }
            }
            catch (Exception ex)
            {
                // An exception is logged, not rethrown, leaving any entries not yet processed in
                // the cache.
                Logger.Error(ex);
            }

        }


        public List<VirtualEarthTileKey> GetTilesToDownload()
        {
            List<VirtualEarthTileKey> ret = new List<VirtualEarthTileKey>();

            foreach (var item in this.GetTotalKeys())
            {
                IndexedTileData val;
                // Any cache entry counts as loaded, even one whose Data came back null from
                // LoadData.
                if (!TileCache.TryGetValue(item, out val))
                {
                    ret.Add(item);
                }
            }

            return ret;
        }



        private void RecursiveGetTilesToDraw(VirtualEarthTileKey toCheck, List<VirtualEarthTileKey> toFeed)
        {

            IndexedTileData val;
            // A cached key is used as is; otherwise the search climbs to the parent until level 0,
            // and if no ancestor is cached nothing is added.
            if (TileCache.TryGetValue(toCheck, out val))
            {
                if (!toFeed.Contains(toCheck))
                {
                    toFeed.Add(toCheck);

                }
            }
            else
            {
                if (toCheck.Level != 0)
                {
                    var parent = toCheck.Parent;
                    RecursiveGetTilesToDraw(parent, toFeed);
                }
            }

        }
    }
}
