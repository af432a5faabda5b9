using ReefExplorer;

namespace Obviria.BusinessObjects
{
    /// <summary>
    /// One point of a spot's swell polar: an offshore swell (direction, height, period) and the
    /// swell it gives at the spot, its height as a fraction of the offshore height.
    /// </summary>
    public class SwellPolarItem
    {
        public Angle OutsideSwellDirection { get; set; }

        public float OutsideSwellHeight { get; set; }

        public float SwellPeriod { get; set; }

        public Angle SwellDirection { get; set; }

        public float SwellHeightPercentage { get; set; }
    }
}
