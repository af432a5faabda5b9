/*
 * Represents a geographic position in degrees with value equality, plus helpers for longitude
 * wrapping, approximate distance, dead reckoning and interpolation. Setters are private and every
 * operation returns a new instance, so shared constants such as Empty cannot be changed. Empty
 * uses an out-of-range coordinate as a "no position" marker that IsEmpty detects by exact
 * comparison.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Obviria.Core
{
    [DebuggerDisplay("({Latitude},{Longitude})")]
    public class LatLon : IEquatable<LatLon>
    {
        #region Contants
        public static readonly double WorldLongitude = 360;
        public static readonly double SemiWorldLongitude = WorldLongitude/2;
        public static readonly LatLon Empty = new LatLon(666.666, 666.666);
        public static readonly LatLon LabenneOcean = new LatLon(43.5988, -1.482384);
        public static readonly LatLon LabenneOceanLarge = new LatLon(43.5988, -1.7);
        public static readonly LatLon LaTorcheEnBretonie = new LatLon(47.865922, -4.366034);


        #endregion

        #region Properties
        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        #endregion

        #region Constructor
        public LatLon(double latitudeDegree, double longitudeDegree)
        {
            this.Latitude = latitudeDegree;
            this.Longitude = longitudeDegree;
        }

        /// <summary>
        /// Minutes take the sign of the degrees: (-1°, 30') gives -1.5. With 0 degrees the minutes
        /// keep their own sign, so a value between 0 and -1 needs negative minutes.
        /// </summary>
        public LatLon(double latitudeDegree, double latitudeMinutes,
            double longitudeDegree, double longitudeMinutes)
        {
            if (latitudeDegree < 0) latitudeMinutes = -latitudeMinutes;
            this.Latitude = latitudeDegree + latitudeMinutes / 60;
            if (longitudeDegree < 0) longitudeMinutes = -longitudeMinutes;
            this.Longitude = longitudeDegree + longitudeMinutes / 60;
        }

            public static LatLon FromLatLonDegree(double latitudeDegree, double longitudeDegree)
        {
            return new LatLon(latitudeDegree, longitudeDegree);
        }
        public static LatLon FromLatLonRadian(double latitudeRad, double longitudeRad)
        {
            return new LatLon(latitudeRad * 180 / Math.PI, longitudeRad * 180 / Math.PI);
        }

        #endregion

        #region Methods

        #region publics

        [XmlIgnore]
        public LatLon Normalized
        {
            get
            {
                double newLongitude = Longitude;
                // Brings longitude into (-180, 180]: 190 becomes -170 and -180 becomes 180.
                while (newLongitude <= -SemiWorldLongitude)
                {
                    newLongitude += WorldLongitude;
                }
                while (newLongitude > SemiWorldLongitude)
                {
                    newLongitude -= WorldLongitude;
                }
                return new LatLon(Latitude, newLongitude);
            }
        }

        [XmlIgnore]
        public LatLon NormalizedAntimeridien
        {
            get
            {
                double newLongitude = Longitude;
                // Brings longitude into [0, 360): -10 becomes 350 and 360 becomes 0.
                while (newLongitude < 0)
                {
                    newLongitude += WorldLongitude;
                }
                while (newLongitude >= WorldLongitude)
                {
                    newLongitude -= WorldLongitude;
                }
                return new LatLon(Latitude, newLongitude);
            }
        }


        /// <summary>
        /// Uses a flat-earth approximation. The longitude gap is taken the short way round and
        /// shrunk by the cosine of this point's latitude, then combined with the latitude gap. The
        /// result is converted from degrees to nautical miles (×60) and then to km (×1.852), so one
        /// degree of latitude gives 111.12 km. Because only this point's latitude is used,
        /// a.GetDistanceKmMinable(b) and b.GetDistanceKmMinable(a) can differ slightly.
        /// </summary>
        public double GetDistanceKmMinable(LatLon other)
        {
            var dlon = other.Longitude - this.Longitude;
            // From 179 to -179 the raw gap is -358, which becomes +2.
            if (dlon > SemiWorldLongitude)
                dlon -= WorldLongitude;
            if (dlon < -SemiWorldLongitude)
                dlon += WorldLongitude;
            dlon *= Math.Cos(this.Latitude * Math.PI / 180.0);
            var dlat = other.Latitude - this.Latitude;
            double d = Math.Pow(dlon * dlon + dlat * dlat, 0.5) * 60 * 1.852;
            return d;
        }

        public LatLon EstimatePosition(double directionDegree, double distanceMeter)
        {
             // directionDegree is a compass bearing (0 north, 90 east, clockwise), and 90 minus it
             // gives the math angle from east. One degree is taken as 111120 m, so heading 90 for
             // 111120 m at the equator adds 1 to the longitude.
             double trigoAngleRad = 90 - directionDegree;
                trigoAngleRad = trigoAngleRad*Math.PI/180.0;
            double eastMeter = distanceMeter * Math.Cos(trigoAngleRad);
            double northMeter = distanceMeter * Math.Sin(trigoAngleRad);
            double deltaLongitude = (eastMeter / 111120.0) / Math.Cos(this.Latitude * (Math.PI / 180));
            double deltaLattitude = (northMeter / 111120.0);
            return new LatLon(this.Latitude + deltaLattitude, this.Longitude + deltaLongitude);
        }

        public LatLon TranslateWorldLongitude(int numberOfWorlds)
        {
            // Shifts by whole turns without normalising: 1 adds 360 and -1 subtracts 360.
            return new LatLon(Latitude, Longitude + numberOfWorlds * WorldLongitude);
        }

        [XmlIgnore]
        public bool IsEmpty
        {
            get
            {
                return Latitude == Empty.Latitude && Longitude == Empty.Longitude;
            }
        }

        #region operators and equivalence
        public override int GetHashCode()
        {
            // Derived from the same fields Equals compares, so equal positions give equal hashes.
            return (int)((Latitude * 12323) + (Longitude * 25345));
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LatLon);
        }

        public bool Equals(LatLon other)
        {
            if ((object)other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Uses exact double comparison, so positions that differ only by rounding are not
            // equal.
            return Latitude == other.Latitude &&
                    Longitude == other.Longitude;
        }

        public static bool operator ==(LatLon left, LatLon right)
        {
            if (ReferenceEquals(left, right))
                return true;

            // Two nulls are already equal through ReferenceEquals above. Here only a null left
            // side against a non-null right side is unequal; a null right side is handled in
            // Equals.
            if ((object)left == null)
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(LatLon left, LatLon right)
        {
            if (ReferenceEquals(left, right))
                return false;

            if ((object)left == null)
                return true;

            return !left.Equals(right);
        }

        #endregion

        public LatLon Interpolate(LatLon second, float coef01)
        {
            // Out-of-range coefficients return the existing instances themselves. Inside the
            // range, latitude and longitude are blended linearly with no antimeridian wrap, unlike
            // LatLonSegment.GetPointOnSegment: (0,0) to (10,20) at 0.25 gives (2.5, 5).
            if (coef01 <= 0) return this;
            if (coef01 >= 1) return second;

            float coef01M1 = 1 - coef01;

            double newLatitude = this.Latitude * coef01M1 + second.Latitude * coef01;
            double newLongitude = this.Longitude * coef01M1 + second.Longitude * coef01;

            return LatLon.FromLatLonDegree(newLatitude, newLongitude);
        }

        public LatLon OffsetLongitude(double lonOffset)
        {
            return new LatLon(Latitude, Longitude + lonOffset);
        }

        #endregion
        #endregion
    }
}
