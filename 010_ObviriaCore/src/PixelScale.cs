/*
 * Gives the ground distance one pixel covers, in meters. Empty is a sentinel value detected by
 * exact comparison. Every comparison and arithmetic operator throws a plain Exception when an
 * operand it checks is Empty, while Zero and default(PixelScale), both 0 m, are valid.
 */
using System;
using System.Diagnostics;

namespace Obviria.Core
{
    [DebuggerDisplay("1pixel={Distance.Meter}m")]
    public struct PixelScale
    {
        public static readonly PixelScale Empty = FromMeter(666.666015625);
        public static readonly PixelScale Zero = FromMeter(0);

        /// <summary>
        /// A public field, so callers can set any value, including the Empty sentinel.
        /// </summary>
        public double DistanceMeter;

        public static PixelScale FromMeter(double meter)
        {
            return new PixelScale(meter);
        }

        public static PixelScale FromDegree(double degree)
        {
            // Uses 1852 m per minute times 60 minutes: 0.01 degrees gives 1111.2 m.
            return new PixelScale(degree * 1852 * 60);
        }

        private PixelScale(double distanceMeter)
        {
            this.DistanceMeter = distanceMeter;
        }

        public bool IsEmpty
        {
            get
            {
                return DistanceMeter == Empty.DistanceMeter;
            }
        }

        #region calculus
        public static bool operator >(PixelScale a, PixelScale b)
        {
            if (a.IsEmpty)
            {
                throw new Exception();
            }
            if (b.IsEmpty)
            {
                throw new Exception();
            }

            return a.DistanceMeter > b.DistanceMeter;
        }

        public static bool operator <(PixelScale a, PixelScale b)
        {
            if (a.IsEmpty)
            {
                throw new Exception();
            }
            if (b.IsEmpty)
            {
                throw new Exception();
            }

            return a.DistanceMeter < b.DistanceMeter;
        }

        public static bool operator >=(PixelScale a, PixelScale b)
        {
            if (a.IsEmpty)
            {
                throw new Exception();
            }
            if (b.IsEmpty)
            {
                throw new Exception();
            }

            return a.DistanceMeter >= b.DistanceMeter;
        }

        public static bool operator <=(PixelScale a, PixelScale b)
        {
            if (a.IsEmpty)
            {
                throw new Exception();
            }
            if (b.IsEmpty)
            {
                throw new Exception();
            }

            return a.DistanceMeter <= b.DistanceMeter;
        }

        public static PixelScale operator *(PixelScale a, double value)
        {
            if (a.IsEmpty)
            {
                throw new Exception();
            }

            // Scales the distance: 10 m × 2 gives 20 m.
            return new PixelScale(a.DistanceMeter * value);
        }

        public static PixelScale operator /(PixelScale a, double value)
        {
            if (a.IsEmpty)
            {
                throw new Exception();
            }

            // Dividing by 0 gives infinity rather than an exception; only a is checked.
            return new PixelScale(a.DistanceMeter / value);
        }

        public static double operator /(PixelScale a, PixelScale b)
        {
            if (a.IsEmpty)
            {
                throw new Exception();
            }

            if (b.IsEmpty)
            {
                throw new Exception();
            }

            // Gives the ratio of two scales: 20 m / 5 m gives 4. A Zero b gives infinity, or NaN
            // when a is also zero.
            return a.DistanceMeter / b.DistanceMeter;
        }
        #endregion
    }

}
