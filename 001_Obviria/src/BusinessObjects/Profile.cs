/*
 * Visitor profile record holding preferences, visit counters, connection dates and client details.
 * IsABot flags crawlers from the user agent, IP address and host name.
 */
using System;

namespace Obviria.BusinessObjects
{
    public class Profile
    {
        public int FID { get; set; }
        public String SurfSpotLastFIDs { get; set; }
        public String UserName { get; set; }
        public String Pseudo { get; set; }
        public int NumberOfSessions { get; set; }
        public int NumberOfPagesViewed { get; set; }
        public bool DebugMode { get; set; }
        public bool OptionToutesLesHoules { get; set; }
        public bool Option24Heures { get; set; }
        public int? SurfSpotFID { get; set; }
        public DateTime FirstConnectionDate { get; set; }
        public DateTime LastConnectionDate { get; set; }
        public Boolean Chelou { get; set; }
        public String HostName { get; set; }
        public String IpAdress { get; set; }
        public String UserAgent { get; set; }
        public Boolean? Robot { get; set; }
        public String Options { get; set; }//"1, 5, 8"

        /// <summary>
        /// Any one matching test sets the result. The checks are case-sensitive except the BOT
        /// test, which upper-cases the agent. An exception during the checks returns the result as
        /// set so far.
        /// </summary>
        public bool IsABot()
        {
            Boolean result = false;
            try
            {
                if (!string.IsNullOrEmpty(UserAgent))
                {
                    if (UserAgent.ToUpper().Contains("BOT")) result = true;
                    if (UserAgent.Contains("slurp")) result = true;
                }

                // Contains is a substring test, so any longer text that includes this address also
                // matches.
                if (!string.IsNullOrEmpty(IpAdress) && IpAdress.Contains("69.58.178.38")) result = true;


                if (HostName != null && HostName != null && (HostName.Contains("googlebot") || HostName.Contains("crawl.yahoo"))) result = true;
            }
            catch { /* ignore */ }
            return result;
        }
    }
}
