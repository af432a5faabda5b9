/*
 * Holds a length in meters as a value type. Factories convert from kilometers, nautical miles,
 * degrees of latitude, Mercator meters, a pair of positions, and speed × time. A fixed meter value
 * marks Empty; Add and Subtract throw when either side is Empty, while the comparison and scaling
 * operators work on DistanceMeter directly. The Formatte methods render fixed-width text, and the
 * debugger view uses Formatte.
 */
using Obviria.Core;
using System;
using System.Diagnostics;

namespace ReefExplorer
{
    [DebuggerDisplay("{Formatte()}")]
    public struct Distance
    {
        public static readonly Distance Empty = Distance.FromMeter(666.666);
        public static readonly Distance Zero = Distance.FromMeter(0);

        public static Distance FromMeter(double meter)
        {
            return new Distance(meter);
        }

        public static Distance From2PositionsMinable(LatLon pos1, LatLon pos2)
        {
            // The value from GetDistanceKmMinable is treated as kilometers and scaled by 1000.
            return Distance.FromKilometer(pos1.GetDistanceKmMinable(pos2));
        }

        /// <summary>
        /// One degree of latitude gives 60 × 1852 = 111 120 m.
        /// </summary>
        public static Distance FromLatitudeDegrees(double latitudeDegrees)
        {
            // 1 min d'arc == 1 mile marin // latitudeDegrees * 60 * 1852 = mètres
            return new Distance(latitudeDegrees * 60 * 1852);
        }

        public static Distance FromMercatorMeter(double mercatorMeter, Position pos)
        {
            // Only the latitude from ToLatLon is used; the longitude is ignored.
            pos.ToLatLon(out var lat, out var lon);
            // Multiplies by cos(latitude): at 60°, 1000 m becomes 500 m. The result shrinks
            // toward zero at the poles.
            var scale = FastMath.Cos(lat.AngleRad);
            return new Distance(mercatorMeter * scale);
        }

        public double DistanceMeter;

        public static Distance FromKilometer(double kilometer)
        {
            return new Distance(kilometer * 1000);
        }

        public static Distance FromNauticalMile(double nauticalMiles)
        {
            return new Distance(nauticalMiles * 1852);
        }

        /// <summary>
        /// vitesse x temps = distance
        /// </summary>
        /// <param name="span"></param>
        /// <returns></returns>
        public static Distance FromSpeed(Speed speed, TimeSpan span)
        {
            // durée en millisecondes, convertie en heures par la division par 3600000
            double durationMs = (double)span.Milliseconds + (double)span.Seconds * 1000 +
                                 (double)span.Minutes * 60000 + (double)span.Hours * 3600000 +
                                 (double)span.Days * 86400000;
            // Example: 36 km/h for 90 s gives 90 000 ms, and 36 × 1000 / 3 600 000 × 90 000 = 900
            // m. The duration is rebuilt from the TimeSpan's parts, so ticks below one millisecond
            // are dropped.
            return Distance.FromMeter(speed.SpeedKmH * 1000 / 3600000 * durationMs);
        }

        private Distance(double meter)
        {
            this.DistanceMeter = meter;
        }

        public Distance Add(Distance value)
        {
            if (this.IsEmpty)
                throw new Exception();

            if (value.IsEmpty)
                throw new Exception();

            return new Distance(this.DistanceMeter + value.DistanceMeter);
        }

        public Distance Subtract(Distance other)
        {
            if (this.IsEmpty)
                throw new Exception();

            if (other.IsEmpty)
                throw new Exception();

            return new Distance(this.DistanceMeter - other.DistanceMeter);
        }

        public bool IsEmpty { get { return this.DistanceMeter == 666.666; } }

        public string FormatteMeter()
        {
            string str = "---m";
            if (!this.IsEmpty)
            {
                // Values under 10, negatives included, get two decimals and the others one. The
                // text is left-padded to 5 characters but never cut, and no unit is added except
                // in the Empty text: 3.14159 gives " 3.14".
                if (this.DistanceMeter < 10)
                    str = this.DistanceMeter.ToString("f2");
                else
                    str = this.DistanceMeter.ToString("f1");
            }

            while (str.Length < 5)
                str = " " + str;

            return str;
        }

        public string FormatteMeter5Chars(bool addSpacesBefore)
        {
            string str = "----m";
            if (!this.IsEmpty)
            {
                // Below 100 the number keeps its decimals; from 100 up it is truncated to whole
                // meters. So 5 gives "5.00m", 42.5 gives "42.5m" and 250.9 gives "250m", which is
                // then padded to " 250m" or "250m " depending on addSpacesBefore.
                if (this.DistanceMeter < 10)
                    str = this.DistanceMeter.ToString("f2");
                else if (this.DistanceMeter < 100)
                    str = this.DistanceMeter.ToString("f1");
                else
                    str = ((int)this.DistanceMeter).ToString();
            }
            str += "m";
            if (addSpacesBefore)
                while (str.Length < 5)
                    str = " " + str;
            else while (str.Length < 5)
                    str += " ";
            return str;
        }

        public string Formatte()
        {
            string str = "----m";
            if (!this.IsEmpty)
            {
                // The cast truncates toward zero. Above 1000 m only whole kilometers are shown, by
                // integer division, so 1999 m shows as "  1km" while exactly 1000 m shows as "
                // 1000".
                int myInt = (int)this.DistanceMeter;
                if (myInt > 1000)
                {
                    str = (myInt / 1000).ToString() + "km";
                }
                else
                {
                    str = myInt.ToString();
                }
                while (str.Length < 5)
                    str = " " + str;
            }

            return str;
        }

        public static bool operator >(Distance a, Distance b)
        {
            return a.DistanceMeter > b.DistanceMeter;
        }

        public static bool operator <(Distance a, Distance b)
        {
            return a.DistanceMeter < b.DistanceMeter;
        }

        public static bool operator >=(Distance a, Distance b)
        {
            return a.DistanceMeter >= b.DistanceMeter;
        }

        public static bool operator <=(Distance a, Distance b)
        {
            return a.DistanceMeter <= b.DistanceMeter;
        }

        public static Distance operator *(Distance a, double value)
        {
            return new Distance(a.DistanceMeter * value);
        }

        public static Distance operator /(Distance a, double value)
        {
            return new Distance(a.DistanceMeter / value);
        }

        /// <summary>
        /// Returns the unitless ratio of two distances, for example 1500 m / 500 m = 3.
        /// </summary>
        public static double operator /(Distance a, Distance b)
        {
            return a.DistanceMeter / b.DistanceMeter;
        }
    }

}
