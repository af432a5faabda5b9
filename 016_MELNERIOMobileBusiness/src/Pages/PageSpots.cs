/*
 * Builds the list of surf spots shown for one zone. The constructor picks the spots once: for the
 * zone whose FID matches the favorites zone it copies the shared favorites collection, and
 * otherwise it keeps the global spots whose ZoneFid equals the zone's FID. It then signals a
 * change. Favorite state is read and written through the shared favorites collection, and
 * SetFavorite also broadcasts and saves each change.
 */
using System;
using System.Collections.Generic;
using Obviria.Core;
namespace MELNERIO.Mobile.Business.Pages
{
    public class PageSpots : Page
    {
        private SurfZone _Zone;
        SurfSpotList _OriginalSurfSpotList;
        SurfSpotList _SurfSpotList;


        public SurfSpotList SurfSpotList
        {
            get
            {
                return this._SurfSpotList;
            }
        }

        public Boolean IsFavorite(SurfSpot spot)
        {
            if (Magma.Favorites == null)
                return false;
            return Magma.Favorites.Contains(spot);
        }

        /// <summary>
        /// Does nothing when no favorites collection exists; after a change it raises the change
        /// event before saving, and any exception from these steps is swallowed.
        /// </summary>
        public void SetFavorite(SurfSpot spot,Boolean isFavorite)
        {
            if (Magma.Favorites == null)
                return;
            try
            {
                if (!isFavorite)
                    Magma.Favorites.Remove(spot);
                else
                    Magma.Favorites.Add(spot);
                Magma.RaiseFavoritesChanged();
                FavoriteSpotsDAL.WriteFavorites(Magma.Favorites);
            }
            catch { }
        }

        public PageSpots(SurfZone zone)
        {
            this._Zone = zone;
            _SurfSpotList = new SurfSpotList();

            List<SurfSpot> lSpot = new List<SurfSpot>();
            _OriginalSurfSpotList = new SurfSpotList();
            if (zone.FID == SurfZone.Favorite.FID)
            {
                if (Magma.Favorites != null)
                    foreach (SurfSpot surfSpot in Magma.Favorites)
                        lSpot.Add(surfSpot);
            }
            else
            {
                if (Magma.SurfSpotList != null)
                    foreach (SurfSpot surfSpot in Magma.SurfSpotList)
                        if (surfSpot.ZoneFid == _Zone.FID)
                            lSpot.Add(surfSpot);
            }
            // Both lists receive the same spots in the same order; a missing source collection
            // leaves both empty.
            foreach (SurfSpot surfSpot in lSpot)
            {
                this._OriginalSurfSpotList.Add(surfSpot);
                this._SurfSpotList.Add(surfSpot);
            }
            this.OnChanged();
        }

        public override String Title
        {
            get
            {
                return _Zone.Name;
            }
        }

    }
}
