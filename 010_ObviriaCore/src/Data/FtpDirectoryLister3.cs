/*
 * Reads an FTP directory's detailed listing once in the constructor and keeps the entries it can
 * parse, keyed by name. It works like FtpDirectoryLister2, except that a year missing from the
 * listing is inferred from the current clock instead of being passed in. GetUriFolderContent
 * fetches the listing and turns any error into null, which the constructor raises as an exception
 * so the failure is logged. Each line is tokenized, the month column is found with
 * MonthTextToNumber, and the date is built either from a listed year or through MakeDate.
 * GetFileInfos and Contains read the resulting dictionary and treat a null one as empty.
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
    public class FtpDirectoryLister3
    {

        #region MyFileInfo

        /// <summary>
        /// Designed to have the same properties as <see cref="System.IO.FileInfo"/>
        /// </summary>
        [DebuggerDisplay("{Name} {Size} {CreationTime} {IsDirectory}")]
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
        /// Null after any failure in the constructor; both public readers check for it.
        /// </summary>
        Dictionary<string, MyFileInfo> _Files = null;

        #endregion
        #region CTor
        public FtpDirectoryLister3(Uri uri)
        {
            try
            {
                string[] uriFolderContent = GetUriFolderContent(uri);

                // Turns the null that any fetch error produces into an exception so the outer
                // catch logs it; _Files then stays null.
                if (uriFolderContent == null)
                    throw new Exception();

                List<MyFileInfo> infos = new List<MyFileInfo>();
                foreach (var line in uriFolderContent)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        try
                        {
                            string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            // Header lines and stray "\r" lines are dropped here. Lines too short
                            // for the computed indices fail later and are skipped by the per-line
                            // catch.
                            if (parts.Length < 6) continue;

                            // With index 1 the columns are permissions, links, owner, group, size,
                            // month, day, time and name, as in "-rw-r--r-- 1 owner group 512 Mar 3
                            // 08:15 a.grb". Index 0 covers listings with one column fewer before
                            // the size.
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
                            // A 'd' in the first position of the permission string marks a
                            // directory.
                            if (parts[0][0] == 'd')
                                isDirectory = true;

                            DateTime theDateTime;
                            string filename;



                            // Month numbers are zero-based here and made one-based where dates are
                            // built.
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

                                // A listed year carries no time of day, so the entry gets
                                // midnight.
                                theDateTime = new DateTime(tempIntYear, monthNum + 1, numDay, 0, 0, 0);
                            }
                            else
                            {
                                // here, length is 2 -> format is hh:mm.
                                int hours = Int32.Parse(timeElements[0]);
                                int minutes = Int32.Parse(timeElements[1]);

                                // The hh:mm form has no year, so MakeDate infers it; the resulting
                                // date is at midnight, not at the listed time.
                                theDateTime = MakeDate(monthNum + 1, numDay);
                            }

                            filename = parts[filenameIndex];
                            // The listing is split on "\n" only, so with CRLF line ends the
                            // filename, being the last token, carries a "\r".
                            filename = filename.Replace("\r", "");


                            // Check the file. Particularly, if it is in the future, it is probably an artifact from last year
                            // We should then change it to the past year

                            var t = new MyFileInfo() { Name = filename, Size = long.Parse(parts[sizeIndex]), CreationTime = theDateTime, IsDirectory = isDirectory };
                            // Inserting at the front reverses the listing, so among repeated names
                            // the last listing line reaches the dictionary first and is kept.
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
                        // A repeated name makes Add throw; the catch keeps the earlier entry.
                        _Files.Add(info.Name, info);
                    }
                    catch
                    {
                        /// On ne fait rien, car on ne veut pas se planter à cause du traitement des fichiers, qui ne fait pas partie du processus
                        /// critique (au contraire de la liste, par exemple)
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // On ignore, ca retournera juste null
            }
        }

        /// <summary>
        /// Builds the date in the current UTC year, then moves it back one year if it lies more
        /// than ten days ahead of now. For example, a November entry read in February would fall
        /// about nine months ahead, so it is given the previous year. A day that does not exist in
        /// the chosen year throws ArgumentOutOfRangeException, and the caller's per-line catch
        /// turns that into a skipped line.
        /// </summary>
        private static DateTime MakeDate(int monthNum, int numDay)
        {
            DateTime result;
            DateTime now = DateTime.UtcNow;
            int year = now.Year;

            result = new DateTime(year, monthNum, numDay, 0, 0, 0);

            if (result > now + new TimeSpan(10, 0, 0, 0))
                result = new DateTime(year - 1, monthNum, numDay, 0, 0, 0);

            return result;
        }

        #endregion
        #region public methods

        /// <summary>
        /// Copies the stored entries into a new list on each call; an empty list stands for both a
        /// failed listing and an empty one.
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
        /// Returns 0 to 11 for English three-letter month abbreviations in any case, and -1
        /// otherwise. The constructor uses the -1 both to find the month column and to reject
        /// lines.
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

        /// <summary>
        /// DebuggerNonUserCode lets a debugger running with Just My Code step over this method and
        /// not stop on the exceptions it catches.
        /// </summary>
        [DebuggerNonUserCode]
        static string[] GetUriFolderContent(Uri uri)
        {
            try
            {
                FtpWebRequest listRequest = WebRequest.Create(uri) as FtpWebRequest;
                if (listRequest != null)
                {
                    // ListDirectoryDetails asks for the full listing with permissions, sizes and
                    // dates, which the constructor's column parsing depends on.
                    listRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                    StreamReader streamReader = new StreamReader(listRequest.GetResponse().GetResponseStream());
                    string s = streamReader.ReadToEnd();

                    /* Close the stream*/
                    streamReader.Close();

                    // The trailing newline yields an empty last element, which the constructor
                    // skips.
                    return Regex.Split(s, "\n");
                }
                return null;
            }
            catch
            {
                // Any error from the request or the read becomes null, which the constructor turns
                // into a logged exception.
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Case-insensitive substring test over all stored names, so "grb" matches any name
        /// containing it, not only an exact name. Returns false when the listing failed.
        /// </summary>
        public bool Contains(string fileName)
        {
            if (_Files == null) return false;

            foreach (var item in _Files.Values)
            {
                if (item.Name.ToUpper().Contains(fileName.ToUpper())) return true;
            }

            return false;
        }
    }

}
