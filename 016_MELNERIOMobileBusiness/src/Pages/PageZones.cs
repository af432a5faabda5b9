/*
 * Builds the model behind the zones list: a favorites group of spots, and a regions group that
 * starts with a map row followed by the zones. Three collections are filled together.
 * PageZoneItems holds only spot and zone rows. PageZoneItemsWithTitles adds heading rows, the map
 * row and an optional advertising row. Groups holds the two grouped sections. The constructor
 * builds once and subscribes to the favorites and spot-or-zone list events, and each event
 * rebuilds everything and raises OnChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELNERIO.Mobile.Business.Pages
{
    /// <summary>
    /// One section of the grouped list; its elements are the rows and Title is the section heading.
    /// </summary>
    public class ZoneGroupModel : List<ZoneViewModel>
    {
        public string Title { get; set; }
    }

    public class ZoneViewModel
    {
        /// <summary>
        /// The row's item: a zone, a spot or a custom page.
        /// </summary>
        public PageZoneItemBase PageZoneItem { get; set; }
        public SurfZone Zone { get; set; }
        public SurfSpot Spot { get; set; }

        public int PositionInList { get; set; }
        /// <summary>
        /// BuildList sets this only on favorite spot rows, so ImageUrl can only be read on those
        /// rows.
        /// </summary>
        public Uri ImageUri { get; set; }
        public string ImageUrl => ImageUri.AbsoluteUri;
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public bool IsSubTitleVisible => !string.IsNullOrEmpty(SubTitle);
        /// <summary>
        /// BuildList sets this to true on every row of a group except the last one.
        /// </summary>
        public bool IsNotLastInGroup { get; set; }
    }

    public class PageZones : Page
    {
        #region Fields

        List<PageZoneItemBase> _PageZoneItems = new List<PageZoneItemBase>();
        List<PageZoneItemBase> _PageZoneItemsWithTitles = new List<PageZoneItemBase>();
        List<ZoneGroupModel> _ZoneGroupModel = new List<ZoneGroupModel>();

        /// <summary>
        /// The app's map page, opened by the map row.
        /// </summary>
        const string MapPageClass = "Obviria.Maui.Views.MapPage, Obviria.Maui";

        #endregion

        #region Properties

        public List<PageZoneItemBase> PageZoneItems => _PageZoneItems;
        public List<PageZoneItemBase> PageZoneItemsWithTitles => _PageZoneItemsWithTitles;
        
        /// <summary>
        /// The containment test is ordinal and case-sensitive. For example, Name "North Point" with
        /// City "North Point Bay" gives false, while a City that does not contain the name gives
        /// true.
        /// </summary>
        public static bool ShouldDisplayCityName(SurfSpot spot)
        {
            if (spot == null) return false;

            if (string.IsNullOrEmpty(spot.City)) return false; // We don't have the city name
            if (spot.City.Contains(spot.Name)) return false; // The spot name already contains the city name (like Los Parainos -> Rincon)

            return true;
        }
        public List<ZoneGroupModel> Groups => _ZoneGroupModel;

        #endregion

        #region Constructeur

        /// <summary>
        /// The list is built before the events are subscribed, and OnChanged then announces that
        /// first build.
        /// </summary>
        public PageZones()
        {
            BuildList();
            Magma.FavoritesChanged += Magma_FavoritesZonesSpotsChanged;
            Magma.SpotsOrZonesListChanged += Magma_FavoritesZonesSpotsChanged;
            OnChanged();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The two flat lists are emptied at the start, but Groups is cleared only after both new
        /// groups are complete. index runs across both groups, so with two favorites the map row
        /// gets position 2 and the first zone gets 3.
        /// </summary>
        private void BuildList()
        {
            PageZoneItems.Clear();
            PageZoneItemsWithTitles.Clear();

            var favorites = new ZoneGroupModel { Title = MELNERIOStrings.ZoneListTitle_Favorites };
            PageZoneItemsWithTitles.Add(new PageZoneItemJustTitle(MELNERIOStrings.ZoneListTitle_Favorites));
            // Pixel size requested for each favorite spot's tile.
            int initialSize = 128;
            int index = 0;
            if (Magma.Favorites != null)
                foreach (SurfSpot surfSpot in Magma.Favorites)
                {
                    var item = new PageZoneItemSpot(surfSpot, initialSize);
                    _PageZoneItems.Add(item);
                    _PageZoneItemsWithTitles.Add(item);

                    var cityName = ShouldDisplayCityName(item?.SurfSpot) ? item.SurfSpot.City : null;

                    favorites.Add(new ZoneViewModel { PageZoneItem = item, Spot = surfSpot, Zone = null, ImageUri = item.TileImageUri, Title = item.Text, SubTitle = cityName, PositionInList = index++ });
                }


            var zones = new ZoneGroupModel { Title = MELNERIOStrings.ZoneListTitle_Regions };
            PageZoneItemsWithTitles.Add(new PageZoneItemJustTitle(MELNERIOStrings.ZoneListTitle_Regions));
            // The map of all spots opens from the first row of the regions.
            var mapItem = new PageItemCustom(MELNERIOStrings.MapRowTitle, MapPageClass);
            _PageZoneItemsWithTitles.Add(mapItem);
            // The map row has no Zone, Spot or ImageUri; only its item and title are set.
            zones.Add(new ZoneViewModel { PageZoneItem = mapItem, Title = mapItem.Text, PositionInList = index++ });
            if (Magma.SurfZoneList != null)
                foreach (SurfZone surfZone in Magma.SurfZoneList)
                {
                    var item = new PageZoneItemZone(surfZone);
                    _PageZoneItems.Add(item);
                    _PageZoneItemsWithTitles.Add(item);

                    zones.Add(new ZoneViewModel { PageZoneItem = item, Zone = surfZone, Spot = null, ImageUri = null, Title = item.Text, PositionInList = index++ });
                }


            // For an empty group Count - 1 is -1, so nothing is marked. The regions group always
            // holds the map row, so that row is last only when there are no zones.
            foreach (var group in new[] { favorites, zones })
                for (int i = 0; i < group.Count - 1; i++)
                    group[i].IsNotLastInGroup = true;

            _ZoneGroupModel.Clear();
            _ZoneGroupModel.Add(favorites);
            _ZoneGroupModel.Add(zones);


            // The "Others" heading and the advertising row are added only when a current campaign
            // returns a tile from GetBestTile. They go into PageZoneItemsWithTitles only, never
            // into Groups.
            if (Magma.AdvertisingManager != null)
            {
                var campain = Magma.AdvertisingManager.GetCurrentCampaign();
                if (campain != null)
                {
                    var advertisingImageDescriptor = campain.GetBestTile(100);
                    if (advertisingImageDescriptor != null)
                    {
                        PageZoneItemsWithTitles.Add(new PageZoneItemJustTitle(MELNERIOStrings.ZoneListTitle_Others));
                        PageZoneItemsWithTitles.Add(new PageZoneItemAdvertising(campain.CampainName, advertisingImageDescriptor.Uri, campain.Link));
                    }
                }
            }
        }
        /// <summary>
        /// Shared handler for both Magma events: rebuilds all three collections, then notifies
        /// listeners.
        /// </summary>
        void Magma_FavoritesZonesSpotsChanged()
        {
            BuildList();
            OnChanged();
        }
        public override string Title => MELNERIOStrings.PageZoneTitle;
        #endregion
    }
}
