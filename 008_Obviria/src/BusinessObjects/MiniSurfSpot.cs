/*
 * Light spot description with settable FID, time zone names, position and offshore wind heading;
 * TimeZoneInfo derives a SuperTimeZone from the IANA name.
 */
using ReefExplorer;
using System;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    public class MiniSurfSpot
    {
        public int FID
        {
            get;
            set;
        }
        public string TimeZoneIana
        {
            get;
            set;
        }
        public string TimeZoneWindows
        {
            get;
            set;
        }
        public LatLon Position
        {
            get;
            set;
        }
        public Angle OffshoreWindHeading
        {
            get;
            set;
        }

        /// <summary>
        /// Builds a new SuperTimeZone on every read and returns null if its constructor throws, so
        /// callers must check for null.
        /// </summary>
        public SuperTimeZone TimeZoneInfo
        {
            get
            {
                SuperTimeZone timeZone = null;
                try
                {
                    timeZone = new SuperTimeZone(TimeZoneIana);
                }
                catch
                {
                    timeZone = null;
                }
                return timeZone;
            }
        }
    }
}
