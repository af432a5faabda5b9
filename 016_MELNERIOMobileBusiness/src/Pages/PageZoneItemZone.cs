/*
 * A row for one surf zone, using the zone's name and ImageUrl. Constructing it throws if ImageUrl
 * is null or not an absolute URI.
 */
using System;

namespace MELNERIO.Mobile.Business.Pages
{
	public class PageZoneItemZone: PageZoneItemBase
	{
        #region Propriétés

        public SurfZone SurfZone { get; private set; }

        #endregion


        #region Constructeur


        public PageZoneItemZone(SurfZone surfZone)
            :base(surfZone.Name, new Uri(surfZone.ImageUrl))
        {
            SurfZone = surfZone;
           
        }

        #endregion

	}
}
