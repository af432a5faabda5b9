/*
 * Keeps rendered tile bitmaps keyed by chart tile id in a list that is searched linearly. The
 * cache owns the bitmaps it holds. Adding a tile whose id is already present disposes the incoming
 * bitmap and keeps the stored one. Dispose releases every stored bitmap and drops the list, so no
 * member can be used afterwards.
 */
using GenDrawing;
using System.Collections.Generic;
using System.Linq;

namespace Obviria.Charting
{
    class LoadedTilesCache
    {
        List<TileBitmapWithId> _LoadedTiles;



        public LoadedTilesCache()
        {
            _LoadedTiles = new List<TileBitmapWithId>();
        }


        public List<TileBitmapWithId> Tiles { get { return _LoadedTiles; } }


        public void Remove(TileBitmapWithId tile)
        {
            _LoadedTiles.Remove(tile);
        }

        public void Add(TileBitmapWithId tile)
        {
            // Duplicate detection uses the == comparison in Get, so it depends on how ChartTileId
            // defines equality.
            if (Get(tile.ChartTileId) != null)
            {
                tile.Bitmap.Dispose();
                return;
            }

            _LoadedTiles.Add(tile);
        }

        public void Add(GenBitmap bitmap, ChartTileId chartTileId)
        {
            var newItem = new TileBitmapWithId { Bitmap = bitmap, ChartTileId = chartTileId };
            Add(newItem);
        }

        public TileBitmapWithId Get(ChartTileId chartTileId)
        {
            return _LoadedTiles.Where(x => x.ChartTileId == chartTileId).FirstOrDefault();
        }

        public void Dispose()
        {
            foreach (var tile in _LoadedTiles)
            {
                if ((tile != null) && (tile.Bitmap != null)) tile.Bitmap.Dispose();
            }

            _LoadedTiles.Clear();
            _LoadedTiles = null;
        }

        public class TileBitmapWithId
        {
            public ChartTileId ChartTileId;
            public GenBitmap Bitmap;
        }
    }

}
