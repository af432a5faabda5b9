using System;

namespace ReefExplorer
{
    /// <summary>
    /// This is a wrapper class for the .NET Math interactions.
    /// </summary>
    public static class FastMath
    {
        /// <summary>
        /// Pi equals Math.PI at double precision. Pi2 holds π / 2.
        /// </summary>
        public const double Pi = 3.14159265358979323846;
        public const double Pi2 = Pi / 2.0;
        public const double Sqrt10 = 3.16227766016837933199;
        public const double RadToMeter = 6366707.019493707;

        /// <summary>
        /// 180 becomes π. RadToDeg is the inverse.
        /// </summary>
        public static double DegToRad(double deg)
        {
            return Pi * deg / 180.0;
        }

        public static double RadToDeg(double rad)
        {
            return rad / Pi * 180.0;
        }

        /// <summary>
        /// Returns the Cosine of an angle specified in Radians.
        /// </summary>
        /// <param name="angle">The angle in Radians.</param>
        /// <returns>The non-dimentional Cosine of the specified angle.</returns>
        public static double Cos(double angle)
        {

            // Forwards to System.Math with no approximation, so results match it exactly.
            return Math.Cos(angle);

        }

        /// <summary>
        /// Returns the Sine of an angle specified in Radians.
        /// </summary>
        /// <param name="angle">The angle in Radians.</param>
        /// <returns>The non-dimentional Sine of the specified angle.</returns>
        public static double Sin(double angle)
        {

            return Math.Sin(angle);

        }

        /// <summary>
        /// Returns the Tangent of an angle specified in Radians.
        /// </summary>
        /// <param name="angle">The angle in Radians.</param>
        /// <returns>The non-dimentional Tangent of the specified angle.</returns>
        public static double Tan(double angle)
        {

            return Math.Tan(angle);

        }

        /// <summary>
        /// Returns the Arctan2 of the specified arguments
        /// </summary>
        public static double Atan2(double dy, double dx)
        {

            // Arguments come in (dy, dx) order. The result is in [-π, π].
            double result = Math.Atan2(dy, dx);
            return result;

        }

        /// <summary>
        /// Returns the square root of a number.
        /// </summary>
        /// <param name="x">The number to take the square root of.</param>
        /// <returns>The Square Root of the specified number.</returns>
        public static double Sqrt(double x)
        {

            return Math.Sqrt(x);

        }
    }
}
