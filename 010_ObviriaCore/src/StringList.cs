/*
 * A list of strings with a parser that splits on semicolons and two formatters that join the items
 * with ", " between brackets. The human formatter stops after a set number of items and reports
 * how many were left out.
 */
using System;
using System.Text;

namespace Obviria.Core
{
    public class StringList : System.Collections.Generic.List<string>
    {
        public StringList()
        { }

        public StringList(System.Collections.Generic.List<string> stringList)
        {
            AddRange(stringList);
        }

        /// <summary>
        /// Null or empty input yields null rather than an empty list; otherwise every piece of the
        /// split is kept, so "a;;b" gives three items with an empty middle one.
        /// </summary>
        private static StringList FromString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            try
            {
                var strList = new StringList();
                foreach (var s in str.Split(';'))
                {
                    strList.Add(s);
                }

                return strList;
            }
            catch (Exception ex)
            {
                Data.Logger.Error(ex, "Error while parsing int's " + str);
                return null;
            }
        }

        /// <summary>
        /// A null prefix or suffix appends nothing, since StringBuilder skips a null object; ["a",
        /// "b"] formats as "{a, b}" and an empty list as "{}".
        /// </summary>
        public string Formatte(char? prefix = '{', char? suffix = '}')
        {
            var sb = new StringBuilder();

            sb.Append(prefix);

            int num = Count;
            var i = 0;
            foreach (var s in this)
            {
                sb.Append(s);
                // The post-increment compares the item's position before counting it, so a
                // separator follows every item except the last.
                if (i++ < Count - 1)
                {
                    sb.Append(", ");
                }
            }

            sb.Append(suffix);

            var str = sb.ToString();
            return str;
        }

        public string FormatteForHuman(char prefix = '{', char suffix = '}', int maxNumber = 20)
        {
            var sb = new StringBuilder();


            sb.Append(prefix);

            if (this == null)
            {
                sb.Append("null");
            }
            else
            {
                int num = Count;
                var i = 0;
                foreach (var s in this)
                {
                    sb.Append(s);

                    if (i++ < Count - 1)
                    {
                        sb.Append(", ");

                        // The cut-off is checked only after a separator, so with maxNumber 20 and
                        // 30 items it writes 21 items, then "...9 more" (30 - 21), then the
                        // suffix.
                        if (i > maxNumber)
                        {
                            sb.Append(string.Format("...{0} more", num - i));
                            break;
                        }
                    }
                }
            }

            sb.Append(suffix);

            var str = sb.ToString();
            return str;
        }
    }
}
