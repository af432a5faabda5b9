/*
 * Lightweight spot snapshot holding id, time zones, position and offshore wind heading, compared
 * field by field through IsSame.
 */
using System;
using ReefExplorer;
using Obviria.Core;

namespace Obviria.BusinessObjects
{
    public class MiniSurfSpot
    {
        public int FID { get; set; }

        public string TimeZoneIana { get; set; }
        public String TimeZoneWindows { get; set; }

        /// <summary>
        /// Builds a new SuperTimeZone from the IANA name on each read. Any exception during
        /// construction yields null instead of propagating.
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
                catch { timeZone = null; }

                return timeZone;
            }
        }

        public LatLon Position { get; set; }

        public Angle OffshoreWindHeading { get; set; }

        public String Name { get; set; }

        public bool IsSame(MiniSurfSpot other)
        {
            // Positions count as equal when GetDistanceKmMinable is under 0.001, and headings must
            // match exactly in degrees. Name is not compared, and a null other throws.
            return FID == other.FID
                && TimeZoneIana == other.TimeZoneIana
                && TimeZoneWindows == other.TimeZoneWindows
                && Position.GetDistanceKmMinable(other.Position) < 0.001
                && OffshoreWindHeading.Degree360 == other.OffshoreWindHeading.Degree360;
        }
    }
}
