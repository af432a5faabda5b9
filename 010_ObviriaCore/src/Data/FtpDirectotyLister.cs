/*
 * Checks whether a file name appears in a remote FTP folder by listing the folder once, through
 * FTPLib's FTP client, in the constructor and keeping the names. The Uri constructor and the
 * string constructors parse the location differently, but each connects, changes into the folder,
 * lists it and disconnects. Any failure leaves _Files null, and Contains then answers false.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using FTPLib;

namespace Obviria.Core.Data
{
    class FtpDirectotyLister
    {
        /// <summary>
        /// Key and value are both the listed name; null means the listing failed.
        /// </summary>
        private Dictionary<string, string> _Files = null;

        public FtpDirectotyLister(Uri uri)
        {
            _Files = new Dictionary<string, string>();

            string ftpDirectory = uri.Host;
            string relativeFolderToLog = uri.AbsolutePath;
            string user = "anonymous";
            string password = "";
            // UserInfo of the form "user:password" supplies the credentials. An empty UserInfo,
            // one without a colon, or one with several colons keeps anonymous with an empty
            // password.
            var splitted = uri.UserInfo.Split(':');
            if (splitted.Length == 2)
            {
                user = splitted[0];
                password = splitted[1];
            }



            try
            {
                ArrayList lstFiles = null;
                FTP m_ftpClient = new FTP();
                m_ftpClient.Connect(ftpDirectory, user, password);
                m_ftpClient.ChangeDir(relativeFolderToLog);
                lstFiles = m_ftpClient.ListFiles();
                m_ftpClient.Disconnect();


                if (lstFiles == null)
                {
                    _Files = null;
                    return;
                }
                else
                {
                    foreach (string file in lstFiles)
                    {
                        // A repeated name makes Add throw, which lands in the catch below and
                        // discards the whole listing.
                        _Files.Add(file, file);
                    }
                }
            }
            catch
            {
                _Files = null;
            }
            return;
        }

        public FtpDirectotyLister(string ftpDirectory)
            : this(ftpDirectory, "anonymous", "")
        {
        }

        public FtpDirectotyLister(string ftpDirectory, string user, string password)
        {
            _Files = new Dictionary<string, string>();

            try
            {
                ArrayList lstFiles = null;
                FTP m_ftpClient = new FTP();
                string[] directorySplit = Regex.Split(Regex.Replace(ftpDirectory, "ftp://", ""), "/");
                string server = directorySplit[0];
                string relativeFolderToLog = "";
                for (int cpt = 1; cpt < directorySplit.Length - 1; cpt++)
                    relativeFolderToLog += directorySplit[cpt] + "/";

                m_ftpClient.Connect(server, user, password);
                m_ftpClient.ChangeDir(relativeFolderToLog);
                lstFiles = m_ftpClient.ListFiles();
                m_ftpClient.Disconnect();



                if (lstFiles == null)
                {
                    _Files = null;
                    return;
                }
                else
                {
                    foreach (string file in lstFiles)
                    {
                        _Files.Add(file, file);
                    }
                }
            }
            catch
            {
                _Files = null;
            }
            return;
        }

        /// <summary>
        /// Case-insensitive substring search, so a partial name also matches; returns false when
        /// the listing failed.
        /// </summary>
        public bool Contains(string fileName)
        {
            if (_Files == null) return false;
            foreach (string file in _Files.Values)
            {
                if (file.ToUpper().Contains(fileName.ToUpper())) return true;
            }
            return false;
        }
    }
}
