/*
 * A mutable pair of a date and a float Y value.
 */
namespace Obviria.WidgetImageFactory
{
    using System;

    public class DatedPoint
    {
        public float Y;
        public DateTime Date;

        public DatedPoint()
        { }

        public DatedPoint(DateTime date, float y)
        {
            this.Date = date;
            this.Y = y;
        }
    }
}
