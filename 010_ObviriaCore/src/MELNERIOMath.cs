using System;

namespace Obviria.Core
{
    public static class MELNERIOMath
    {
        private const double Epsilon = 1e-6;

        /// <summary>
        /// True when a and b differ by less than a millionth.
        /// </summary>
        public static bool IsNear(double a, double b)
        {
            return Math.Abs(a - b) < Epsilon;
        }
    }
}
