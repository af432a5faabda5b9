/*
 * Holds a calendar day (year, month, day) bound to a time zone, built from explicit numbers or
 * from a SuperDate's local midnight. It converts the day back to the UTC start of that day and
 * moves it by whole days.
 */
using System;

namespace Obviria.Core
{
    public class SuperDay
    {
        public SuperTimeZone TimeZone { get; private set; }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int Day { get; private set; }

        public SuperDay(int year, int month, int day, SuperTimeZone timeZone)
        {
            Year = year;
            Month = month;
            Day = day;
            TimeZone = timeZone;
        }

        public static SuperDay Now(SuperTimeZone timeZone)
        {
            return new SuperDay(SuperDate.Now(timeZone));
        }

        /// <summary>
        /// The day fields hold the calendar day of local midnight in the date's own zone.
        /// </summary>
        public SuperDay(SuperDate date)
        {
            TimeZone = date.TimeZone;
            var midnight = date.LocalMidnight;
            Year = midnight.LocalDate.Year;
            Month = midnight.LocalDate.Month;
            Day = midnight.LocalDate.Day;
        }

        public DateTime StartOfTheDay
        {
            get
            {
                // UTC instant of local midnight of this day in TimeZone, obtained through
                // SuperDate's local-time constructor.
                var startDate = new SuperDate(Year, Month, Day, 0, 0, TimeZone);
                return startDate.UtcDate;
            }
        }

        public DateTime LocalDate
        {
            get
            {
                // Midnight of the stored day marked DateTimeKind.Local, whatever TimeZone holds.
                var dt = new DateTime(Year, Month, Day, 0, 0, 0, DateTimeKind.Local);
                return dt;
            }
        }

        public SuperDay AddDays(int nbDays)
        {
            // Plain calendar arithmetic handles month and year rollover, e.g. 2024-02-28 plus 2
            // days gives 2024-03-01; the zone is carried over unchanged.
            var dtTmp = new DateTime(Year, Month, Day);
            dtTmp = dtTmp.AddDays(nbDays);
            return new SuperDay(dtTmp.Year, dtTmp.Month, dtTmp.Day, TimeZone);
        }
    }
}
