/*
 * Pairs a LatLon with a float altitude and compares both exactly for equality. GetHashCode,
 * ToString and Equals read through LatLon, so they throw if the constructor was given a null
 * LatLon.
 */
using System;

namespace Obviria.Core
{
    public class LatLon3D
    {
        public LatLon LatLon { get; private set; }

        public float Altitude { get; private set; }

        public LatLon3D(LatLon latLon, float altitude)
        {
            this.LatLon = latLon;
            this.Altitude = altitude;
        }

        public LatLon3D(double lat, double lon, float altitude)
        {
            this.LatLon = new LatLon(lat, lon);
            this.Altitude = altitude;
        }


        #region operators and equivalence
        public override int GetHashCode()
        {
            // Altitude × 54, truncated to int, is added to the position hash, so equal values give
            // equal hashes.
            return this.LatLon.GetHashCode() + (int)(54 * this.Altitude);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LatLon3D);
        }

        public override string ToString()
        {
            // Three decimals for coordinates and two for altitude in the current culture, for
            // example "43.599 -1.482 12.50".
            return string.Format("{0:0.000} {1:0.000} {2:0.00}",this.LatLon.Latitude,this.LatLon.Longitude, this.Altitude);
        }

        public bool Equals(LatLon3D other)
        {
            if ((object)other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return  this.LatLon.Equals(other.LatLon) &&
                     this.Altitude == other.Altitude;
        }

        public static bool operator ==(LatLon3D left, LatLon3D right)
        {
            if (ReferenceEquals(left, right))
                return true;

            // Two nulls are equal through ReferenceEquals; a null left side against a non-null
            // right side is unequal.
            if ((object)left == null)
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(LatLon3D left, LatLon3D right)
        {
            if (ReferenceEquals(left, right))
                return false;

            if ((object)left == null)
                return true;

            return !left.Equals(right);
        }
        #endregion
    }
}
