/*
 * Keeps a cache of tile data by tile key for the current LittleGeoView and decides what to load,
 * draw and free. GetTotalKeys lists the wanted keys from the view's level down to level 0, with
 * the nearest-to-centre tiles first at each level. GetTilesToDownload filters out the keys already
 * cached. LoadNext or LoadAll fill the missing ones through the caller's delegate.
 * DisposeUnusedTiles drops entries that are no longer wanted. GetTilesToDraw maps each visible key
 * to itself if cached, or else to its nearest cached ancestor.
 */
using System.Collections.Concurrent;
using System.Diagnostics;

using Obviria.Core;
using Obviria.Core.Data;

namespace Obviria.CoreGeo
{
    public class TileDisplaySystem<TileData> : IDisposable where TileData : IDisposable
    {
        public delegate TileData CreateLoadDataDelegate(VirtualEarthTileKey key);

        ConcurrentDictionary<VirtualEarthTileKey, IndexedTileData> TileCache = new ConcurrentDictionary<VirtualEarthTileKey, IndexedTileData>();

        LittleGeoView LittleGeoView;
        CreateLoadDataDelegate LoadData;

        [DebuggerDisplay($"ITD {{{nameof(Key)}}}")]
        public class IndexedTileData : IDisposable
        {
            public VirtualEarthTileKey Key;
            public TileData Data;

            /// <summary>
            /// After disposing the data, Key is reset to -1 in all three values, so a disposed
            /// entry matches no real tile.
            /// </summary>
            public void Dispose()
            {
                if (this.Data != null)
                    Data.Dispose();
                Data = default;
                Key = new VirtualEarthTileKey(-1, -1, -1);
            }
        }

        private float _Overzoom;

        public TileDisplaySystem(LittleGeoView littleGeoView, CreateLoadDataDelegate loadDataDelegate, float overzoom = 0)
        {
            this.LoadData = loadDataDelegate;
            this.LittleGeoView = littleGeoView;
            _Overzoom = overzoom;
        }

        public void Dispose()
        {
            if (this.TileCache != null)
                foreach (IndexedTileData data in this.TileCache.Values)
                    data.Dispose();
            this.TileCache = null;
            this.LoadData = null;
            this.LittleGeoView = null;
        }

        /// <summary>
        /// Uses the ceiling of the view level, so level 3.2 asks for level-4 keys.
        /// </summary>
        private List<VirtualEarthTileKey> GetBaseKeys()
        {
            return Obviria.Core.VirtualEarthTileKey.GetTileKeysFromBoundingBox(this.LittleGeoView.BoundingBox, (int)Math.Ceiling(this.LittleGeoView.Level));
        }

        /// <summary>
        /// Starts from the base keys and replaces each one with itself or its nearest cached
        /// ancestor. Keys that share an ancestor collapse into one entry.
        /// </summary>
        public List<IndexedTileData> GetTilesToDraw()
        {
            List<VirtualEarthTileKey> baseKeys = GetBaseKeys();
            List<VirtualEarthTileKey> toBeReturned = new List<VirtualEarthTileKey>();
            foreach (VirtualEarthTileKey baseKey in baseKeys)
                this.RecursiveGetTilesToDraw(baseKey, toBeReturned);
            List<IndexedTileData> tilesToDraw = new List<IndexedTileData>();
            foreach (var key in toBeReturned)
                tilesToDraw.Add(this.TileCache[key]);
            return tilesToDraw;
        }

        /// <summary>
        /// Loads only the first missing key, which is the tile nearest the centre at the finest
        /// level because of the order GetTotalKeys produces. The delegate is called on the calling
        /// thread.
        /// </summary>
        public void LoadNext()
        {
            List<VirtualEarthTileKey> toLoad = this.GetTilesToDownload();
            if (toLoad.Count > 0)
            {
                TileData data = this.LoadData(toLoad.First());
                IndexedTileData iData = new IndexedTileData() { Data = data, Key = toLoad.First() };
                this.TileCache[toLoad.First()] = iData;
            }
        }

        /// <summary>
        /// Blocking call
        /// </summary>
        public void LoadAll()
        {
            List<VirtualEarthTileKey> toLoad = this.GetTilesToDownload();
            foreach (var key in toLoad)
            {
                TileData data = this.LoadData(key);
                IndexedTileData iData = new IndexedTileData() { Data = data, Key = key };
                this.TileCache[key] = iData;
            }
        }

        private List<VirtualEarthTileKey> GetTotalKeys()
        {
            List<VirtualEarthTileKey> allNecessaryKeys = new List<VirtualEarthTileKey>();
            // Rounds to the nearest level after subtracting the overzoom. View level 5.6 gives
            // ceil(5.1) = 6 with overzoom 0, and ceil(4.1) = 5 with overzoom 1.
            int level = (int)Math.Ceiling(this.LittleGeoView.Level - 0.5 - _Overzoom);

            BoundingBox boundingBox = this.LittleGeoView.BoundingBox;

            for (int lev = level; lev >= 0; lev--)
            {
                // The factor is 0.5 at the top level and doubles with each coarser level: 1 one
                // level down, 2 two levels down.
                double enlargeFactor = Math.Pow(2, (level - lev)) / 2;
                List<VirtualEarthTileKey> desiredOnesAtLevel =
                    VirtualEarthTileKey.GetTileKeysFromBoundingBox(boundingBox.Enlarge(enlargeFactor), lev);

                // Orders the tiles by the sum of their latitude and longitude distances, in
                // degrees, from the view centre.
                desiredOnesAtLevel = desiredOnesAtLevel.OrderBy(tile =>
                    Math.Abs(VirtualEarthTileKey.TileKeyToPos(tile).Latitude - this.LittleGeoView.Center.Latitude)
                    + Math.Abs(VirtualEarthTileKey.TileKeyToPos(tile).Longitude - this.LittleGeoView.Center.Longitude)
                        ).ToList();
                allNecessaryKeys.AddRange(desiredOnesAtLevel);
            }
            return allNecessaryKeys;
        }

        public void DisposeUnusedTiles()
        {
            // Any exception during the cleanup is logged and not rethrown. Entries already freed
            // stay freed.
            try
            {
                List<VirtualEarthTileKey> tilesShouldBeLoaded = this.GetTotalKeys();
                List<IndexedTileData> tilesToDispose = new List<IndexedTileData>();

                // Any cached key missing from the wanted list is freed. This includes levels finer
                // than the computed top level, while every coarser level down to 0 is kept.
                foreach (var pair in this.TileCache)
                    if (!tilesShouldBeLoaded.Contains(pair.Key))
                        tilesToDispose.Add(pair.Value);

                // Each entry is removed from the dictionary first and disposed only if this call
                // removed it. The list head is dropped in either case, so the loop always ends.
                while (tilesToDispose.Count > 0)
                {
                    var toDispose = tilesToDispose.First();

                    // https://stackoverflow.com/questions/57959385/why-cant-i-remove-the-element-from-concurrentdictionary?:
                    // then, there is quite some overhead when using ConcurrentDictionary - it only makes sense 
                    // if you call it several times concurrently. Otherwise, simple Dictionary<K,V> works good 
                    // as well.:
                    if (this.TileCache.TryRemove(toDispose.Key, out _))
                    {
                        toDispose.Dispose();
                        tilesToDispose.RemoveAt(0);
                    }
                    else
                    {
                        // Another thread already took it out of the cache.
                        Debugger.Break();
                        tilesToDispose.RemoveAt(0);
                    }
                }
            }
            catch (Exception ex)
            { Logger.Error(ex); }
        }

        public List<VirtualEarthTileKey> GetTilesToDownload()
        {
            List<VirtualEarthTileKey> totalKeys = this.GetTotalKeys(), toBeReturned = new List<VirtualEarthTileKey>();

            foreach (var key in totalKeys)
                if (!this.TileCache.TryGetValue(key, out _))
                    toBeReturned.Add(key);
            return toBeReturned;
        }

        /// <summary>
        /// A cached key is added once. Otherwise the walk climbs through Parent until it finds a
        /// cached ancestor or reaches level 0, so a missing tile is drawn from a coarser one. An
        /// uncached level-0 key adds nothing.
        /// </summary>
        private void RecursiveGetTilesToDraw(VirtualEarthTileKey toCheck, List<VirtualEarthTileKey> toFeed)
        {
            if (this.TileCache.TryGetValue(toCheck, out _))
                if (!toFeed.Contains(toCheck))
                    toFeed.Add(toCheck);
                else
                    return; // to destroy, it has been already found

            else if (toCheck.Level != 0)
            {
                VirtualEarthTileKey parent = toCheck.Parent;
                RecursiveGetTilesToDraw(parent, toFeed);
            }
        }
    }
}
