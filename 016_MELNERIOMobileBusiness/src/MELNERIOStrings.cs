/*
 * Fixed French interface texts, held as static readonly fields: the no-network title and message,
 * favorite confirmations, zone list section headers, and page and map row titles.
 */
namespace MELNERIO.Mobile.Business
{
    public static class MELNERIOStrings
    {
        public static readonly string NoConnectionTitle = "Connexion à OBVIRIA impossible.";
        public static readonly string NoConnectionText = "Connectez-vous à un réseau Wi-Fi ou cellulaire pour accéder à OBVIRIA.";

        /// <summary>
        /// {0} is the string.Format slot for the name of the added or removed item.
        /// </summary>
        public static readonly string FavoriteAdded = "{0} a été ajouté aux favoris.";
        public static readonly string FavoriteRemoved = "{0} a été retiré des favoris.";

        public static readonly string ZoneListTitle_Regions = "Régions";
        public static readonly string ZoneListTitle_Others = "Autres";
        public static readonly string ZoneListTitle_Favorites = "Favoris";
        public static readonly string PageZoneTitle = "Ya du surf ?";
        public static readonly string MapRowTitle = "Map";
    }
}
