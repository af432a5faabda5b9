namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// A region holding surf spots; Favorite is the pseudo-zone of the user's favourite spots.
    /// </summary>
    public class SurfZone
    {
        public static readonly SurfZone Favorite = new SurfZone() { FID = -1, Name = MELNERIOStrings.ZoneListTitle_Favorites };

        public int FID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Absolute URL of the zone's thumbnail.
        /// </summary>
        public string ImageUrl { get; set; }
        public int DefaultSurfSpotFID { get; set; }
    }
}
