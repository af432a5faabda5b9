/*
 * Reads an FTP directory's detailed listing once, in the constructor, and keeps each line it can
 * parse as a name, size, date and directory flag. GetUriFolderContent fetches the raw text and
 * splits it into lines. The constructor tokenizes each line, finds the month column with
 * MonthTextToNumber, and places the other columns relative to it to build a MyFileInfo. The
 * entries then go into a dictionary keyed by name, which GetFileInfos copies out as a list. Any
 * failure leaves the dictionary null, and GetFileInfos then returns an empty list instead.
 */
using System;
using System.Net;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Obviria.Core.Data
{

    public class FtpDirectoryLister2
    {

        #region MyFileInfo

        /// <summary>
        /// Designed to have the same properties as <see cref="System.IO.FileInfo"/>
        /// </summary>
        [DebuggerDisplay("{Size} {CreationTime} {Name}")]
        public struct MyFileInfo
        {
            public DateTime CreationTime { get; set; }
            public string Name { get; set; }
            public long Size { get; set; }
            public bool IsDirectory { get; set; }
        }

        #endregion
        #region private members

        /// <summary>
        /// Stays null if the constructor fails before building it; GetFileInfos checks for that.
        /// </summary>
        Dictionary<string, MyFileInfo> _Files = null;

        #endregion
        #region CTor

        /// <summary>
        /// The year argument is used only for listing lines that show a time of day instead of a
        /// year, since those carry no year of their own.
        /// </summary>
        public FtpDirectoryLister2(Uri uri, int year)
        {
            try
            {
                // A null result, or a network exception, ends in the outer catch, so _Files stays
                // null.
                string[] uriFolderContent = GetUriFolderContent(uri);

                List<MyFileInfo> infos = new List<MyFileInfo>();
                foreach (var line in uriFolderContent)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        try
                        {
                            string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            // Lines with too few tokens, such as a "total" header or a leftover
                            // "\r", are skipped here. Lines long enough to pass but too short for
                            // the filename column fail later on an index error inside the per-line
                            // catch.
                            if (parts.Length < 6) continue;

                            // index is 1 when the month is the sixth token, as in "drwxr-xr-x 2
                            // owner group 4096 Jan 10 12:34 name". That gives size at 4, month at
                            // 5, day at 6, time at 7 and name at 8. It is 0 when one column before
                            // the size is absent, which shifts all of them down by one.
                            int index;
                            if (MonthTextToNumber(parts[4]) >= 0)
                            {
                                index = 0;
                            }
                            else if (MonthTextToNumber(parts[5]) >= 0)
                            {
                                index = 1;
                            }
                            else
                            {
                                throw new Exception("Pas trouvé le mois");
                            }

                            int sizeIndex = index + 3;
                            int monthIndex = index + 4;
                            int numDayIndex = index + 5;
                            int timeIndex = index + 6;
                            int filenameIndex = index + 7;

                            bool isDirectory = false;
                            // The first character of the permission string is 'd' for directories.
                            if (parts[0][0] == 'd')
                                isDirectory = true;

                            DateTime theDateTime;
                            string filename;


                            // MonthTextToNumber is zero-based, so the DateTime constructors below
                            // add 1.
                            int monthNum = MonthTextToNumber(parts[monthIndex].Substring(0, 3).ToUpper());
                            if (monthNum == -1)
                                throw new Exception("Mois pas cool dans la découverte du directory Previmer");

                            int numDay = Int32.Parse(parts[numDayIndex]);

                            string[] timeElements = parts[timeIndex].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                            if (timeElements.Count() == 1)
                            {
                                // 1 element -> format is YYYY
                                int tempIntYear = Int32.Parse(timeElements[0]);
                                // The listed year is range-checked, then the date is built on it.
                                if (tempIntYear < 2000 || tempIntYear > 2100) // A la fin des temps, on peut modifier ça
                                    throw new System.Exception();

                                // A listing that shows a year gives no time of day, so the entry
                                // is set to midnight.
                                theDateTime = new DateTime(tempIntYear, monthNum + 1, numDay, 0, 0, 0);
                            }
                            else
                            {
                                // here, length is 2 -> format is hh:mm.
                                int hours = Int32.Parse(timeElements[0]);
                                int minutes = Int32.Parse(timeElements[1]);

                                // A December entry listed in early January would lie about eleven
                                // months ahead of now, beyond the ten-day margin, so it is rebuilt
                                // in year - 1. A day that does not exist in the month, such as day
                                // 31 in a 30-day month, throws and the line is skipped.
                                theDateTime = new DateTime(year, monthNum + 1, numDay, hours, minutes, 0);
                                if (theDateTime > DateTime.UtcNow + new TimeSpan(10, 0, 0, 0))
                                    theDateTime = new DateTime(year - 1, monthNum + 1, numDay, hours, minutes, 0);
                            }

                            filename = parts[filenameIndex];
                            // Lines are split only on "\n", so CRLF listings leave a trailing "\r"
                            // on the last token, which is the filename.
                            filename = filename.Replace("\r", "");


                            // Check the file. Particularly, if it is in the future, it is probably an artifact from last year
                            // We should then change it to the past year

                            var t = new MyFileInfo() { Name = filename, Size = long.Parse(parts[sizeIndex]), CreationTime = theDateTime, IsDirectory = isDirectory };
                            // Inserting at the front reverses the listing order, so when names
                            // repeat, the later listing line reaches the dictionary first.
                            infos.Insert(0, t);
                        }
                        catch
                        {
                            /// On ne fait rien, on passe juste à la ligne suivante. C'est là pour éviter des exceptions inattendues avec
                            /// les formats autres que celui du CMC.
                        }
                    }
                }
                _Files = new Dictionary<string, MyFileInfo>();
                foreach (var info in infos)
                {
                    try
                    {
                        // Add throws on a repeated name; the catch keeps the entry added first and
                        // drops the rest.
                        _Files.Add(info.Name, info);
                    }
                    catch
                    {
                        /// On ne fait rien, car on ne veut pas se planter à cause du traitement des fichiers, qui ne fait pas partie du processus
                        /// critique (au contraire de la liste, par exemple)
                    }
                }
            }
            catch
            {
                // On ignore, ca retournera juste null
            }
        }

        #endregion
        #region public methods

        /// <summary>
        /// Returns a new list on each call, so callers may change it without touching the stored
        /// entries; the order follows the dictionary's enumeration.
        /// </summary>
        public List<MyFileInfo> GetFileInfos()
        {
            if (_Files != null)
            {
                return _Files.Values.ToList();
            }
            else
            {
                return new List<MyFileInfo>();
            }
        }

        #endregion
        #region private methods

        /// <summary>
        /// Maps a three-letter English month abbreviation, in any case, to 0 through 11 and returns
        /// -1 for anything else. The constructor uses the result both to find the month column and
        /// to reject lines.
        /// </summary>
        private static int MonthTextToNumber(string monthStr)
        {
            int monthNum = -1;
            switch (monthStr.ToUpper())
            {
                case "JAN": monthNum = 0; break;
                case "FEB": monthNum = 1; break;
                case "MAR": monthNum = 2; break;
                case "APR": monthNum = 3; break;
                case "MAY": monthNum = 4; break;
                case "JUN": monthNum = 5; break;
                case "JUL": monthNum = 6; break;
                case "AUG": monthNum = 7; break;
                case "SEP": monthNum = 8; break;
                case "OCT": monthNum = 9; break;
                case "NOV": monthNum = 10; break;
                case "DEC": monthNum = 11; break;
                default: monthNum = -1; break;
            }
            return monthNum;
        }

        static string[] GetUriFolderContent(Uri uri)
        {

            // For non-FTP schemes WebRequest.Create returns another request type, so the as-cast
            // yields null and the method returns null.
            FtpWebRequest listRequest = WebRequest.Create(uri) as FtpWebRequest;
            if (listRequest != null)
            {
                listRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                StreamReader streamReader = new StreamReader(listRequest.GetResponse().GetResponseStream());
                string s = streamReader.ReadToEnd();

                /* Close the stream*/
                streamReader.Close();

                // The final newline produces an empty last element, which the constructor's
                // IsNullOrEmpty check skips.
                return Regex.Split(s, "\n");
            }
            return null;

        }

        #endregion
    }

}
