using System;
using Obviria.Core;
using ReefExplorer;

namespace MELNERIO.Mobile.Business
{
    /// <summary>
    /// A surf spot as the app lists it. Two spots are the same spot when their FIDs match, so a
    /// favourite read back from disk still matches its entry in the spot list.
    /// </summary>
    public class SurfSpot
    {
        public int FID { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public int ZoneFid { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string Country { get; set; }
        public LatLon Position { get; set; } = LatLon.Empty;
        public Angle OffshoreWindDirection { get; set; } = Angle.Empty;
        public string TimeZoneIana { get; set; }
        public string TimeZoneId { get; set; }
        public bool SpotAndCityNameAreSame { get; set; }

        public override bool Equals(object obj)
        {
            return obj is SurfSpot other && other.FID == FID;
        }

        public override int GetHashCode()
        {
            return FID;
        }

        public static bool operator ==(SurfSpot a, SurfSpot b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(SurfSpot a, SurfSpot b)
        {
            return !Equals(a, b);
        }

        public override string ToString()
        {
            return Name + " (" + FID + ")";
        }
    }
}
