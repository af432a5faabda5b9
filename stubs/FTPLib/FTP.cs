// Stand-in for the FTPLib client library, which is not served: only the members that
// 010_ObviriaCore's FtpDirectotyLister calls, over the framework's FtpWebRequest.
using System;
using System.Collections;
using System.IO;
using System.Net;

namespace FTPLib
{
    public class FTP
    {
        private string _Server;
        private string _Directory = "";
        private NetworkCredential _Credential;

        /// <summary>
        /// Remembers the server ("host" or "host:port") and the login; each listing opens its own request.
        /// </summary>
        public void Connect(string server, string user, string password)
        {
            _Server = server;
            _Credential = new NetworkCredential(user, password);
            _Directory = "";
        }

        public void ChangeDir(string path)
        {
            if (_Server == null) throw new InvalidOperationException("Not connected");
            _Directory = string.IsNullOrEmpty(path) ? "" : path.Trim('/') + "/";
        }

        /// <summary>
        /// Names of the entries of the current directory (NLST).
        /// </summary>
        public ArrayList ListFiles()
        {
            if (_Server == null) throw new InvalidOperationException("Not connected");
            var request = (FtpWebRequest)WebRequest.Create("ftp://" + _Server + "/" + _Directory);
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            request.Credentials = _Credential;
            var files = new ArrayList();
            using (var response = (FtpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0) files.Add(Path.GetFileName(line.TrimEnd('/')));
                }
            }
            return files;
        }

        public void Disconnect()
        {
            _Server = null;
        }
    }
}
