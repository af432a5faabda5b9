/*
 * Holds a list of ints with a text form of braces around semicolon-separated numbers. FromString
 * reads that form, and Formatte writes it with "; " separators; int.Parse accepts the leading
 * space, so the two round-trip. FormatteForHuman gives a shortened display form that FromString
 * cannot read back.
 */
using System;
using System.Collections.Generic;
using Obviria.Core.Data;

namespace Obviria.Core
{
    public class IntList : List<int>
    {
        public IntList(List<int> ints)
            : base(ints)
        {
        }

        public IntList()
            :base()
        {
        }

        public static IntList FromIntArray(int[] array)
        {
            IntList list = new IntList();
            foreach (int i in array)
                list.Add(i);
            return list;
        }

        /// <summary>
        /// Null or empty input gives null, while "{}" or "{ }" gives an empty list, so callers must
        /// tell the two apart.
        /// </summary>
        public static IntList FromString(string str)
        {
            if (string.IsNullOrEmpty(str))
                return null;
            try
            {
                IntList list = new IntList();
                // Trim strips any run of braces at both ends only, so "{{1;2}}" still parses as 1
                // and 2.
                str = str.Trim('{', '}');
                if (str.Trim().Length == 0)
                    return list;
                // A trailing ';' leaves an empty piece that int.Parse rejects, so "{1;2;}" yields
                // null rather than a partial list.
                string[] spl = str.Split(';');
                foreach (string s in spl)
                {
                    list.Add(int.Parse(s));
                }
                return list;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while parsing int's " + str);
                return null;
            }
        }

        public string Formatte(char? prefix = '{', char? suffix = '}')
        {
            var str = new System.Text.StringBuilder();
            str.Append(prefix);
            int count = this.Count;
            int i = 0;
            foreach (int a in this)
            {
                str.Append(a);
                // The separator follows every element but the last: [1,2,3] gives "{1; 2; 3}".
                if (i++ < count - 1) str.Append("; ");
            }

            str.Append(suffix);
            return str.ToString();
        }

        public string FormatteForHuman(char prefix = '{', char suffix = '}', int maxNumber = 20)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            str.Append(prefix);
            if (this == null)
            {
                str.Append("null");
            }
            else
            {
                int count = Count;
                int c = 0;
                foreach (int a in this)
                {
                    str.Append(a);
                    // With maxNumber 2 and [1,2,3,4,5], the third element makes c 3, which exceeds
                    // 2, so the output is "{1, 2, 3, ...2 more}": maxNumber + 1 values are shown.
                    if (c++ < count - 1)
                    {
                        str.Append(", ");
                        if (c > maxNumber)
                        {
                            str.Append(string.Format("...{0} more", count - c));
                            break;
                        }
                    }
                }
            }
            str.Append(suffix);
            return str.ToString();
        }

    }
}
