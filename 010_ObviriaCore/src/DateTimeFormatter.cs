/*
 * Turns DateTime values into fixed-width digit strings of 8, 10, 12, 14 or 17 characters, reads
 * such strings back, and builds a few short display forms. The Formatte*Digits methods write "#"
 * for DateTime.MinValue, and DateTimeFromDigits maps any string containing "#" back to MinValue,
 * so an unset date survives a round trip. Parse reads digits at fixed offsets and treats the
 * shorter widths as prefixes of the 17-digit form. Both parsers report bad input by returning
 * MinValue rather than throwing.
 */
using System;
using System.Globalization;
using Obviria.Core.Data;

namespace Obviria.Core
{
    /// <summary>
    /// This class provides datetime formatting to be used in the whole system
    /// Dates are always formated using this class
    /// Date formatting is important to ensure:
    /// * Homogenous date format
    /// * Sorting
    /// * Comparison
    /// * Parsing
    /// 
    /// The datetime format is: {YYYY MM DD HH MM SS MS}
    /// 
    /// Separators (tirets '-', ' ', etc.) may be omited (in API, for instance)
    /// 
    /// </summary>
    public static class DateTimeFormatter
    {
        /// <summary>
        /// Year is zero-padded to four digits and month, day and hour to two, so hour 7 becomes
        /// "07"; strings of the same width therefore sort in time order as plain text.
        /// </summary>
        public static string Formatte10Digits(DateTime date)
        {
            string dateString = "";
            if (date == DateTime.MinValue)
                dateString = "#";
            else
                dateString =
                string.Format(
                    "{0:0000}{1:00}{2:00}{3:00}",
                    date.Year,
                    date.Month,
                    date.Day,
                    date.Hour);
            return dateString;
        }

        public static string Formatte12Digits(DateTime date, bool tirets = false)
        {
            string dateString = "";
            if (date == DateTime.MinValue)
                dateString = "#";
            else if (tirets)
                dateString =
                    string.Format(
                        "{0:0000}-{1:00}-{2:00} {3:00}-{4:00}",
                        date.Year,
                        date.Month,
                        date.Day,
                        date.Hour,
                        date.Minute);
            else
                dateString =
                    string.Format(
                        "{0:0000}{1:00}{2:00}{3:00}{4:00}",
                        date.Year,
                        date.Month,
                        date.Day,
                        date.Hour,
                        date.Minute);
            return dateString;
        }

        /// <summary>
        /// With tirets the parts are joined by '-' with one space between date and time, so the
        /// string grows from 14 to 19 characters.
        /// </summary>
        public static string Formatte14Digits(DateTime date, bool tirets = false)
        {
            string dateString = "";
            if (date == DateTime.MinValue)
                dateString = "#";
            else if (tirets)
                dateString =
                string.Format(
                    "{0:0000}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}",
                    date.Year,
                    date.Month,
                    date.Day,
                    date.Hour,
                    date.Minute,
                    date.Second);
            else
            dateString =
                string.Format(
                    "{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}",
                    date.Year,
                    date.Month,
                    date.Day,
                    date.Hour,
                    date.Minute,
                    date.Second);
            return dateString;
        }

        /// <summary>
        /// Milliseconds are padded to three digits, so 5 ms ends the string in "005" and the length
        /// stays at seventeen, the longest form Parse reads.
        /// </summary>
        public static string Formatte17Digits(DateTime date)
        {
            string dateString = "";
            if (date == DateTime.MinValue)
                dateString = "#";
            else
                dateString =
                string.Format(
                    "{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}{6:000}",
                    date.Year,
                    date.Month,
                    date.Day,
                    date.Hour,
                    date.Minute,
                    date.Second,
                    date.Millisecond);
            return dateString;
        }

        /// <summary>
        /// The time of day is dropped, so any two values on the same day give the same string.
        /// </summary>
        public static string Formatte8Digits(DateTime date)
        {
            string dateString = "";
            if (date == DateTime.MinValue)
                dateString = "#";
            else
                dateString = string.Format(
                    "{0:0000}{1:00}{2:00}",
                    date.Year,
                    date.Month,
                    date.Day);
            return dateString;
        }

        /// <summary>
        /// Reads year, month and day from the first eight characters, then hour, minute, second and
        /// millisecond only once the string reaches 10, 12, 14 or 17 characters; missing fields
        /// stay zero. A 12-character input sets every field up to minute and leaves seconds and
        /// milliseconds at zero. The result has DateTimeKind.Unspecified.
        /// </summary>
        public static DateTime Parse(string str)
        {
            try
            {
                var year = int.Parse(str.Substring(0, 4), CultureInfo.InvariantCulture);
                var month = int.Parse(str.Substring(4, 2), CultureInfo.InvariantCulture);
                var day = int.Parse(str.Substring(6, 2), CultureInfo.InvariantCulture);
                int hour = 0, minute = 0, second = 0, millisecond = 0;

                if (str.Length >= 10)
                    hour = int.Parse(str.Substring(8, 2), CultureInfo.InvariantCulture);
                if (str.Length >= 12)
                    minute = int.Parse(str.Substring(10, 2), CultureInfo.InvariantCulture);
                if (str.Length >= 14)
                    second = int.Parse(str.Substring(12, 2), CultureInfo.InvariantCulture);
                if (str.Length >= 17)
                    millisecond = int.Parse(str.Substring(14, 3), CultureInfo.InvariantCulture);
                return new DateTime(
                // ReSharper disable RedundantArgumentName
                    year: year,
                    month: month,
                    day: day,
                    hour: hour,
                    minute: minute,
                    second: second,
                    millisecond: millisecond);
                // ReSharper restore RedundantArgumentName
            }
            catch (Exception ex)
            {
                // Null or short input, non-digit text and out-of-range fields such as month 13 all
                // end here; the error is logged and MinValue is returned, which the Formatte
                // methods write back as "#".
                Logger.Error("Pb Parsing date", ex);
                return DateTime.MinValue;
            }

        }
        /// <summary>
        /// Accepts an empty value, a "#" anywhere in the string, an 8-, 10- or 14-digit date
        /// starting with "19" or "20", or a count of seconds; results carry UTC kind except when
        /// MinValue is returned.
        /// </summary>
        public static DateTime DateTimeFromDigits(string dayString)
        {
            DateTime dayUtc;
            try
            {
                if (string.IsNullOrEmpty(dayString))
                {
                    // Nothing to parse: default is today.
                    dayUtc = DateTime.UtcNow;
                    // Rebuilds the current UTC instant at midnight, so empty input means the start
                    // of today in UTC.
                    dayUtc = new DateTime(dayUtc.Year, dayUtc.Month, dayUtc.Day, 0, 0, 0, 0, DateTimeKind.Utc);
                }

                else if (dayString.Contains("#"))
                    dayUtc = DateTime.MinValue;
                else
                {
                    // The "19"/"20" prefix test sends other numbers of these lengths to the
                    // seconds path below; "12345678", for example, is read as seconds, not as a
                    // date.
                    if (dayString.Length == 8 && (dayString.StartsWith("20") || dayString.StartsWith("19")))
                    {
                        dayUtc = DateTime.ParseExact(dayString, "yyyyMMdd", CultureInfo.InvariantCulture);
                        // ParseExact returns Unspecified kind; copying every field into a new
                        // DateTime marks the same clock values as UTC without shifting them.
                        dayUtc = new DateTime(dayUtc.Year, dayUtc.Month, dayUtc.Day,
                            dayUtc.Hour, dayUtc.Minute, dayUtc.Second, dayUtc.Millisecond, DateTimeKind.Utc);
                    }
                    else if (dayString.Length == 10 && (dayString.StartsWith("20") || dayString.StartsWith("19")))
                    {
                        dayUtc = DateTime.ParseExact(dayString, "yyyyMMddHH", CultureInfo.InvariantCulture);
                        dayUtc = new DateTime(dayUtc.Year, dayUtc.Month, dayUtc.Day,
                            dayUtc.Hour, dayUtc.Minute, dayUtc.Second, dayUtc.Millisecond, DateTimeKind.Utc);
                    }
                    else if (dayString.Length == 14 && (dayString.StartsWith("20") || dayString.StartsWith("19")))
                    {
                        dayUtc = DateTime.ParseExact(dayString, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                        dayUtc = new DateTime(dayUtc.Year, dayUtc.Month, dayUtc.Day,
                            dayUtc.Hour, dayUtc.Minute, dayUtc.Second, dayUtc.Millisecond, DateTimeKind.Utc);
                    }
                    else
                    {
                        // Any other string is read as whole seconds after the Unix epoch in UTC,
                        // so "3600" gives one hour past it; non-digit text or a value beyond int
                        // range throws and ends as MinValue below.
                        var value = int.Parse(dayString, CultureInfo.InvariantCulture);
                        dayUtc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) + new TimeSpan(0, 0, value);
                    }
                }
            }
            catch
            {
                // Unlike Parse, this path logs nothing.
                dayUtc = DateTime.MinValue;
            }
            return dayUtc;
        }

        /// <summary>
        /// Writes "dd/MM/yy " then "HH:mm", the year cut to two digits by Year % 100, so day 3,
        /// month 4 of a year ending in 07 at 9:05 gives "03/04/07 09:05". justHours drops the date
        /// and justDays the time; both together return an empty string, and justDays alone keeps
        /// the trailing space.
        /// </summary>
        public static string FormatteForHuman(DateTime date, bool justHours = false, bool justDays = false)
        {
            // ReSharper disable once InconsistentNaming
            var answer = "";
            if (!justHours)
                answer = string.Format("{0:00}/{1:00}/{2:00} ", date.Day, date.Month, date.Year % 100);
            if (!justDays)
                answer += string.Format("{0:00}:{1:00}", date.Hour, date.Minute);
            return answer;
        }

        /// <summary>
        /// Shows whole days only when there is at least one, then the hours component; minutes are
        /// dropped, so 1 day 5 hours 40 minutes gives "1d 5h" and 40 minutes gives "0h".
        /// </summary>
        public static string FormatteForHuman(TimeSpan span)
        {
            // ReSharper disable once InconsistentNaming
            var answer = "";
            if (span.Days > 0)
                answer += string.Format("{0}d ", span.Days);
            answer += string.Format("{0}h", span.Hours);
            return answer;
        }

        /// <summary>
        /// Pads hour and minute to two digits by hand, so 9:05 gives "09h 05".
        /// </summary>
        public static string FormatteHeureWithH(DateTime date)
        {
            var s = date.Hour.ToString();
            if (s.Length == 1)
                s = "0" + s;
            var s2 = date.Minute.ToString();
            if (s2.Length == 1)
                s2 = "0" + s2;
            return s + "h " + s2;
        }
    }
}
