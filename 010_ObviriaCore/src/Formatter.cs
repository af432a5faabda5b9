/*
 * Converts numbers, times and strings into display text: floats and doubles with the invariant
 * culture, dates and elapsed times as English or French phrases, and listed characters replaced
 * one by one. The nullable overloads return a fixed placeholder for a missing value and otherwise
 * forward to the non-nullable versions, and TimeAndAgoEnglish builds on TimeAgoEnglish. English
 * elapsed time is measured against DateTime.UtcNow at call time, so the same input gives different
 * text later.
 */
using System;
using System.Globalization;
using System.Text;

namespace Obviria.Core
{
    public static class Formatter
    {
#region floats

        /// <summary>
        /// The invariant culture uses '.' as decimal separator, so 1.5f is written "1.5" whatever
        /// the machine's locale.
        /// </summary>
        public static string Write(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string Write(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

#region Time

        public static string TimeAndAgoEnglish(DateTime? dateTime)
        {
            if (!dateTime.HasValue)
                return "-";
            return TimeAndAgoEnglish(dateTime.Value);
        }

        /// <summary>
        /// Produces "HH:mm dd/MM/yy (... ago) " with a two-digit year and a trailing space, taking
        /// the phrase from TimeAgoEnglish.
        /// </summary>
        public static string TimeAndAgoEnglish(DateTime dateTime)
        {
            return string.Format(
                "{0:00}:{1:00} {2:00}/{3:00}/{4:00} ({5} ago) ",
                dateTime.Hour,
                dateTime.Minute,
                dateTime.Day,
                dateTime.Month,
                dateTime.Year % 100,
                TimeAgoEnglish(dateTime)
                );
        }


        /// <summary>
        /// Picks a unit by the size of the span: seconds under a minute, minutes plus the seconds
        /// component under five minutes, whole minutes under two hours, whole hours under two days,
        /// then whole days. For example 90 seconds gives "Il y a 1mn 30s" and 3 hours gives "Il y a
        /// 3h"; each count is truncated, not rounded.
        /// </summary>
        public static string IlyaFrench(TimeSpan deltaTime)
        {
            if (deltaTime.TotalSeconds < 60)
                return string.Format("Il y a {0}s", (int)deltaTime.TotalSeconds);
            if (deltaTime.TotalMinutes < 5)
                return string.Format("Il y a {0}mn {1}s", (int)deltaTime.TotalMinutes, deltaTime.Seconds);
            if (deltaTime.TotalHours < 2)
                return string.Format("Il y a {0}mn", (int)deltaTime.TotalMinutes);
            if (deltaTime.TotalDays < 2)
                return string.Format("Il y a {0}h", (int)deltaTime.TotalHours);
            return string.Format("Il y a {0} jours", (int)deltaTime.TotalDays);

        }

        public static string TimeAgoEnglish(DateTime dateTime)
        {
            var result = "-";

            result = "";
            // DateTime subtraction ignores Kind, so the input is compared as if it were UTC; a
            // local time is off by the zone offset.
            var timeAgo = DateTime.UtcNow - dateTime;
            // Thresholds are tested from largest down and the first match wins; 26 hours 10
            // minutes gives "1 day, 2 hours", using the Hours component 0 to 23 rather than total
            // hours. Under a minute is "An instant", and a time later than now gives "(negative)".
            if (timeAgo >= new TimeSpan(24, 00, 0))
                result =
                    string.Format(
                        "{0} day{1}, {2} hour{3}",
                        timeAgo.Days,
                        timeAgo.Days > 1 ? "s" : "",
                        timeAgo.Hours,
                        (timeAgo.Hours > 1) ? "s" : ""
                    )
                    ;
            else if (timeAgo >= new TimeSpan(1, 00, 0))
                result =
                    string.Format(
                        "{0} hour{1}, {2} minute{3}",
                        timeAgo.Hours,
                        (timeAgo.Hours > 1) ? "s" : "",
                        timeAgo.Minutes,
                        (timeAgo.Minutes > 1) ? "s" : ""
                    );
            else if (timeAgo >= new TimeSpan(00, 01, 00))
                result =
                    string.Format(
                        "{0} minute{1}",
                        timeAgo.Minutes,
                        (timeAgo.Minutes > 1) ? "s" : ""
                    );
            else if (timeAgo >= new TimeSpan(00, 00, 00))
                result = "An instant";
            else
                result = "(negative)";
            return result;
        }

        public static string TimeAgoEnglish(DateTime? dateTime)
        {
            if (!dateTime.HasValue)
                return "(never)";
            return TimeAgoEnglish(dateTime.Value);
        }

#endregion

#region String

        /// <summary>
        /// Walks the string once, swapping each code listed in the switch (191 to 254) for another
        /// code and copying every other character unchanged.
        /// </summary>
        public static string ReplaceAccents(string str)
        {
            StringBuilder sb = new StringBuilder();
            // Dirty records whether any character changed, so an input with nothing to replace is
            // returned as the same string instance and the built copy is discarded.
            bool Dirty = false;


            // A null str throws NullReferenceException at str.Length; an empty one is returned as
            // is.
            for (int i = 0; i < str.Length; i++)
            {
                int c = str[i];
                int r = 0;

                switch (c)
                {
                    case 191: r = 63; break;//¿
                    case 192: r = 65; break;//À
                    case 193: r = 65; break;//Á
                    case 194: r = 65; break;//Â
                    case 195: r = 65; break;//Ã
                    case 196: r = 65; break;//Ä
                    case 197: r = 65; break;//Å
                    case 198: r = 63; break;//Æ
                    case 199: r = 67; break;//Ç
                    case 200: r = 69; break;//È
                    case 201: r = 69; break;//É
                    case 202: r = 69; break;//Ê
                    case 203: r = 69; break;//Ë
                    case 204: r = 73; break;//Ì
                    case 205: r = 73; break;//Í
                    case 206: r = 73; break;//Î
                    case 207: r = 73; break;//Ï 
                    case 208: r = 68; break;//Ð
                    case 209: r = 78; break;//Ñ
                    case 210: r = 79; break;//Ò
                    case 211: r = 79; break;//Ó
                    case 212: r = 79; break;//Ô
                    case 213: r = 79; break;//Õ
                    case 214: r = 79; break;//Ö
                    case 215: r = 120; break;//×
                    case 216: r = 79; break;//Ø
                    case 217: r = 85; break;//Ù
                    case 218: r = 85; break;//Ú
                    case 219: r = 85; break;//Û
                    case 220: r = 85; break;//Ü
                    case 221: r = 89; break;//Ý
                    case 222: r = 112; break;//Þ
                    case 223: r = 66; break;//ß
                    case 224: r = 97; break;//à
                    case 225: r = 97; break;//á
                    case 226: r = 97; break;//â
                    case 227: r = 97; break;//ã
                    case 228: r = 97; break;//ä
                    case 229: r = 97; break;//å
                    case 230: r = 97; break;//æ
                    case 231: r = 99; break;//ç
                    case 232: r = 101; break;//è
                    case 233: r = 101; break;//é
                    case 234: r = 101; break;//ê
                    case 235: r = 101; break;//ë
                    case 236: r = 105; break;//ì
                    case 237: r = 105; break;//í
                    case 238: r = 105; break;//î
                    case 239: r = 105; break;//ï
                    case 240: r = 100; break;//ð
                    case 241: r = 110; break;//ñ
                    case 242: r = 111; break;//ò
                    case 243: r = 111; break;//ó
                    case 244: r = 111; break;//ô
                    case 245: r = 111; break;//õ
                    case 246: r = 111; break;//ö
                    // Case 247 maps to itself, so it never sets Dirty.
                    case 247: r = 247; break;//÷
                    case 248: r = 111; break;//ø
                    case 249: r = 117; break;//ù
                    case 250: r = 117; break;//ú
                    case 251: r = 117; break;//û
                    case 252: r = 117; break;//ü
                    case 253: r = 121; break;//ý
                    case 254: r = 112; break;//þ
                    default: r = c; break;
                }

                if (r != c)
                    Dirty = true;

                // Every character, changed or not, is appended, so the built string keeps the
                // input's length.
                sb.Append((char)r);
            }

            if (!Dirty)
                return str;

            return sb.ToString();
        }
        #endregion
    }
}
