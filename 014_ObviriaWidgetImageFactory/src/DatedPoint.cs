using System;

namespace Obviria.WidgetImageFactory
{
    /// <summary>
    /// A vertical position attached to a date.
    /// </summary>
    public class DatedPoint
    {
        /// <summary>
        /// Y is a screen coordinate, not a data value.
        /// </summary>
        public float Y;

        public DateTime Date;

        public DatedPoint(DateTime date, float y)
        {
            Date = date;
            Y = y;
        }
    }
}
