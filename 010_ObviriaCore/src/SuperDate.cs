/*
 * Represents an instant as a UTC DateTime paired with a SuperTimeZone, and computes the wall-clock
 * view from them on each request. Constructors and factories convert local inputs to UTC through
 * the zone once. All arithmetic adds to the UTC value, so a 24-hour step stays 24 real hours even
 * when the local clock shifts. Ordering operators compare only the UTC instants, while equality
 * also requires the same zone. Static helpers convert to and from Unix seconds and render French
 * day names, month names and relative day labels.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Obviria.Core.Data;

namespace Obviria.Core
{
    [DebuggerDisplay("{ToDebugString()}")]
    public class SuperDate : IEquatable<SuperDate>
    {
        public SuperTimeZone TimeZone { get; private set; }
        public DateTime UtcDate { get; private set; }

        /// <summary>
        /// Stores the UTC value as given with no conversion; the FromUtcDate factories and the
        /// arithmetic methods route through here.
        /// </summary>
        private SuperDate(SuperTimeZone zone, DateTime utcDate)
        {
            TimeZone = zone;
            UtcDate = utcDate;
        }

        public SuperDate(UtcDate utcDate)
        {
            UtcDate = utcDate.ToDateTime();

            TimeZone = SuperTimeZone.Utc;
        }

        public SuperDate(UtcDate utcDate, SuperTimeZone timeZone)
        {
            UtcDate = utcDate.ToDateTime();
            TimeZone = timeZone;
        }

        public long ToEpoch()
        {
            return ToEpoch(this.UtcDate);
        }
        /// <summary>
        /// The wall-clock time, with seconds set to zero, is read as a time in timeZone;
        /// TimeZoneInfo rejects a time that falls inside a skipped local hour.
        /// </summary>
        public SuperDate(int year, int month, int day, int hour, int minute, SuperTimeZone timeZone)
        {
            var date = new DateTime(year, month, day, hour, minute, 0);
            var utcDate = timeZone.ConvertToUtc(date);
            TimeZone = timeZone;
            UtcDate = utcDate;
        }

        /// <summary>
        /// date is treated as local to timeZone, so its Kind must agree: a Utc or Local Kind is
        /// accepted only when the zone's TimeZoneInfo is the system UTC or local zone respectively.
        /// </summary>
        public SuperDate(DateTime date, SuperTimeZone timeZone)
        {
            var utcDate = timeZone.ConvertToUtc(date);

            TimeZone = timeZone;
            UtcDate = utcDate;
        }

        public static SuperDate FromLocalDate(SuperTimeZone zone, DateTime localeDate)
        {
            return FromUtcDate(zone, zone.ConvertToUtc(localeDate));
        }

        public static SuperDate Now(SuperTimeZone timeZone)
        {
            return FromUtcDate(timeZone, DateTime.UtcNow);
        }

        /// <summary>
        /// Whole seconds since 1970-01-01 00:00 UTC, with any fraction dropped toward zero. The
        /// Kind of date is ignored, so a local-time value is counted as if it were UTC.
        /// </summary>
        public static Int64 ToEpoch(DateTime date)
        {
            return (Int64)(date - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        public static Int64 ToEpochFast(DateTime date)
        {
            // Computes the epoch in integer tick arithmetic, with 10,000,000 ticks per second;
            // EpochToDateTime applies the same offset in reverse.
            return (date.Ticks - 621355968000000000L) / 10000000L;
        }

        public static DateTime EpochToDateTime(long epoch)
        {
            // Inverse of ToEpochFast, returning a Utc-kind DateTime, so
            // ToEpochFast(EpochToDateTime(n)) returns n.
            return new DateTime(epoch * 10000000L + 621355968000000000L, DateTimeKind.Utc);
        }

        public static SuperDate FromUtcDate(SuperTimeZone zone, DateTime utcDate)
        {
            return new SuperDate(zone, utcDate);
        }

        public static SuperDate FromUtcDate(SuperTimeZone zone, UtcDate utcDate)
        {
            return new SuperDate(zone, utcDate.ToDateTime());
        }

        public static SuperDate FromNow(SuperTimeZone zone)
        {
            return FromUtcDate(zone, DateTime.UtcNow);
        }

        public static SuperDate FromNow(string timeZone)
        {
            return FromNow(new SuperTimeZone(timeZone));
        }

        /// <summary>
        /// Drops the time of day from the local view and converts that local midnight back to UTC
        /// in the same zone. In a zone at UTC+2, for example, the stored value is 22:00 UTC on the
        /// previous day.
        /// </summary>
        public SuperDate LocalMidnight
        {
            get
            {
                var date = this.LocalDate;
                date = date.Date;
                return FromLocalDate(TimeZone, date);
            }
        }

        /// <summary>
        /// Same as LocalMidnight, but at 12:00 local time.
        /// </summary>
        public SuperDate LocalMidDay
        {
            get
            {
                DateTime date;
                {
                    var d = this.LocalDate;
                    d = d.Date;
                    date = d.AddHours(12);
                }
                return FromLocalDate(TimeZone, date);
            }
        }

        /// <summary>
        /// Uses the UTC hour, not the local one, and keeps minutes and seconds: 14:25 UTC gives 14
        /// % 3 = 2 and becomes 12:25 UTC.
        /// </summary>
        public SuperDate Make3HoursModulo()
        {
            var intValue = UtcDate.Hour % 3;
            var d = new SuperDate(this.TimeZone, this.UtcDate);
            return d.AddHours(-intValue);
        }

        /// <summary>
        /// Clears the minutes, seconds and fractions of the UTC time and keeps its Kind, e.g.
        /// 14:25:10 becomes 14:00:00.
        /// </summary>
        public SuperDate MakeHourPile()
        {
            System.DateTime dt = new DateTime(this.UtcDate.Year, this.UtcDate.Month, this.UtcDate.Day, this.UtcDate.Hour, 0, 0, this.UtcDate.Kind);
            return new SuperDate(this.TimeZone, dt);
        }

        /// <summary>
        /// Adds whole 24-hour spans to the UTC value, so across a local clock change the local hour
        /// of the result moves by the size of that change.
        /// </summary>
        public SuperDate AddDays(int nbDays)
        {
            return FromUtcDate(TimeZone, UtcDate + TimeSpan.FromDays(nbDays));
        }

        public SuperDate AddHours(int nbHours)
        {
            return FromUtcDate(TimeZone, UtcDate + TimeSpan.FromHours(nbHours));
        }

        public SuperDate AddHours(float nbHours)
        {
            return FromUtcDate(TimeZone, UtcDate + TimeSpan.FromHours(nbHours));
        }

        /// <summary>
        /// Recomputed through the zone on every read.
        /// </summary>
        public DateTime LocalDate { get { return TimeZone.ConvertFromUtc(UtcDate); } }

        /// <summary>
        /// Each ordering operator compares the UTC instants only and ignores zones. Two dates in
        /// different zones can therefore be neither earlier nor later yet still unequal. A null
        /// operand throws.
        /// </summary>
        public static bool operator <(SuperDate t1, SuperDate t2)
        {
            return t1.UtcDate < t2.UtcDate;
        }

        public static bool operator <=(SuperDate t1, SuperDate t2)
        {
            return t1.UtcDate <= t2.UtcDate;
        }

        public static bool operator >(SuperDate t1, SuperDate t2)
        {
            return t1.UtcDate > t2.UtcDate;
        }

        public static bool operator >=(SuperDate t1, SuperDate t2)
        {
            return t1.UtcDate >= t2.UtcDate;
        }

        /// <summary>
        /// Both shift operators move the UTC instant and keep the operand's zone.
        /// </summary>
        public static SuperDate operator +(SuperDate d, TimeSpan t)
        {
            var ld = d.UtcDate + t;
            return FromUtcDate(d.TimeZone, ld);
        }

        public static SuperDate operator -(SuperDate d, TimeSpan t)
        {
            var ld = d.UtcDate - t;
            return FromUtcDate(d.TimeZone, ld);
        }

        /// <summary>
        /// Looks up the French name by DayOfWeek index, where Sunday is 0, and capitalises its
        /// first letter, so Monday gives "Lundi".
        /// </summary>
        public static string FormatteJour(DayOfWeek dayOfWeek)
        {
            var dayNameRes = CultureInfo.GetCultureInfo("fr-FR").DateTimeFormat.DayNames[(int)dayOfWeek];

            if (!string.IsNullOrEmpty(dayNameRes))
            {
                dayNameRes = char.ToUpper(dayNameRes[0]) + dayNameRes.Substring(1);
            }

            return dayNameRes;
        }

        /// <summary>
        /// monthNumber runs from 1 to 12 and is shifted to the zero-based MonthNames index, so 3
        /// gives "Mars" and 0 throws.
        /// </summary>
        public static string FormatteMois(int monthNumber)
        {
            var dayNameRes = CultureInfo.GetCultureInfo("fr-FR").DateTimeFormat.MonthNames[monthNumber - 1];

            if (!string.IsNullOrEmpty(dayNameRes))
            {
                dayNameRes = char.ToUpper(dayNameRes[0]) + dayNameRes.Substring(1);
            }

            return dayNameRes;
        }

        /// <summary>
        /// Labels the local date against today's local date in the same zone by comparing DayOfYear
        /// only, so the year is not taken into account. "Demain" means the date lies one day after
        /// today.
        /// </summary>
        public string Formatte(bool afficherNumeroJourMemeSiAujourdHuiOuHier, bool afficherMoisSiMoisActuel = false)
        {
            var localDate = this.LocalDate;
            var todayLocalDate = FromNow(TimeZone).LocalDate;

            var res = string.Empty;

            var isRelative = false;

            if (todayLocalDate.DayOfYear == localDate.DayOfYear)
            {
                isRelative = true;
                res = "Aujourd'hui";
            }
            else if (todayLocalDate.DayOfYear == (localDate - TimeSpan.FromHours(24)).DayOfYear)
            {
                isRelative = true;
                res = "Demain";
            }
            else if (todayLocalDate.DayOfYear == (localDate + TimeSpan.FromHours(24)).DayOfYear)
            {
                res = "Hier";
                isRelative = true;
            }
            else
            {
                res = FormatteJour(localDate.DayOfWeek);
            }

            // The day number is added to every named weekday, but to a relative label only when
            // the first flag is set, e.g. "Mercredi 5" or "Hier 4".
            if (!isRelative || (isRelative && afficherNumeroJourMemeSiAujourdHuiOuHier))
            {
                res += " " + localDate.Day.ToString();
            }

            // When the flag is set, the month name is added to any non-relative result whatever
            // the month, e.g. "Mercredi 5 Mars".
            if (!isRelative && afficherMoisSiMoisActuel)
            {
                res += " " + FormatteMois(localDate.Month);
            }

            return res;
        }

        /// <summary>
        /// The Local formatter uses the zone's wall-clock view, while the Gmt ones use the stored
        /// UTC instant.
        /// </summary>
        public string FormatteLocal8Digits()
        {
            return DateTimeFormatter.Formatte8Digits(this.LocalDate);
        }

        public string FormatteGmt8Digits()
        {
            return DateTimeFormatter.Formatte8Digits(this.UtcDate);
        }

        public string FormatteGmt10Digits()
        {
            return DateTimeFormatter.Formatte10Digits(this.UtcDate);
        }

        public static string FormatteGmt10Digits(DateTime date)
        {
            return DateTimeFormatter.Formatte10Digits(date);
        }

        public string ToDebugString()
        {
            return "UTC=" + DateTimeFormatter.FormatteForHuman(this.UtcDate) + " LOCAL=" + DateTimeFormatter.FormatteForHuman(this.LocalDate) + " at " + this.TimeZone.StandardName + ")";
        }
        #region equals
        /// <summary>
        /// The reference check makes two nulls equal and a single null unequal; otherwise the
        /// member Equals decides.
        /// </summary>
        public static bool operator ==(SuperDate obj1, SuperDate obj2)
        {
            if (Object.ReferenceEquals(obj1, obj2)) return true;

            // Ensure we don't crash if obj1 is null
            if (((object)obj1) == null) return false;
            if (((object)obj2) == null) return false;

            return obj1.Equals(obj2);
        }

        public static bool operator !=(SuperDate obj1, SuperDate obj2)
        {
            return !(obj1 == obj2);
        }

        public bool Equals(SuperDate other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // SuperTimeZone defines no Equals of its own, so zones match only when they are the
            // same instance, such as the shared static zones. Two zones built from the same id
            // compare unequal.
            if (TimeZone.Equals(other.TimeZone))
            {
                return UtcDate.Equals(other.UtcDate);
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SuperDate);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same two fields that Equals compares, so equal dates hash alike;
                // unchecked lets the multiplication wrap instead of throwing.
                return (TimeZone.GetHashCode() * 397) ^ UtcDate.GetHashCode();
            }
        }
        #endregion
    }
}
