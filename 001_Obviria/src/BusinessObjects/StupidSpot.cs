namespace Obviria.BusinessObjects
{
    /// <summary>
    /// Spot record keyed by PartitionKey/RowKey, linked to a MELNERIO spot by MELNERIOSpotFID.
    /// </summary>
    public class StupidSpot
    {
        public string Name { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string Provider { get; set; }
        public int MELNERIOSpotFID { get; set; }
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
    }
}
