using System;
using System.Globalization;
using Obviria.Core;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// One forecast day of a spot: its tides, tide coefficient, star rating and comment.
    /// </summary>
    public class SurfDay
    {
        static readonly CultureInfo French = new CultureInfo("fr-FR");

        SuperDate _Day;

        public int DayNumber { get; private set; }
        public DateTime StartOfDayUtc { get; private set; }
        public string HighTide1 { get; set; }
        public string HighTide2 { get; set; }
        public string LowTide1 { get; set; }
        public string LowTide2 { get; set; }
        public int Coefficient { get; set; }
        /// <summary>
        /// 0 to 3, -1 when unknown.
        /// </summary>
        public int NumberOfStars { get; set; }
        public string Comment { get; set; }

        public SurfDay(SuperDate day, int dayNumber)
        {
            _Day = day;
            StartOfDayUtc = day.UtcDate;
            DayNumber = dayNumber;
        }

        /// <summary>
        /// French day name and date in the day's time zone, e.g. "Lundi 14".
        /// </summary>
        public string DayName
        {
            get
            {
                string name = _Day.LocalDate.ToString("dddd d", French);
                return char.ToUpper(name[0]) + name.Substring(1);
            }
        }

        /// <summary>
        /// The star rating, e.g. "★★☆" for 2 stars; empty when unknown.
        /// </summary>
        public string Title => NumberOfStars < 0 ? "" : new string('★', NumberOfStars) + new string('☆', Math.Max(0, 3 - NumberOfStars));

        public string Description => Comment;
    }
}
