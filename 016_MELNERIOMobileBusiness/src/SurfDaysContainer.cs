using System.Collections.Generic;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// The forecast days of a spot, by day number (0 is today).
    /// </summary>
    public class SurfDaysContainer
    {
        Dictionary<int, SurfDay> _Days;

        public SurfDaysContainer(Dictionary<int, SurfDay> days)
        {
            _Days = days;
        }

        /// <summary>
        /// The day of this number, or null.
        /// </summary>
        public SurfDay Get(int dayNumber)
        {
            _Days.TryGetValue(dayNumber, out SurfDay day);
            return day;
        }
    }
}
