/*
 * Holds a time span in seconds as a double, with one fixed seconds value as the Empty marker that
 * IsEmpty tests. Add and Subtract throw when either side is Empty. Comparisons and scaling act on
 * DurationSeconds directly, and dividing two durations gives a plain ratio.
 */
using Obviria.Core;
using System;
using System.Diagnostics;

namespace ReefExplorer
{
    /// <summary>
    /// The debugger view truncates to tenths: 12.37 s shows as 12.3s.
    /// </summary>
    [DebuggerDisplay("{ ((int)(10.00*DurationSeconds))/10.00}s")]
    public struct Duration
    {
        public static readonly Duration Empty = Duration.FromSeconds(666.666);
        public static readonly Duration Zero = Duration.FromSeconds(0);

        public double DurationSeconds;

        public static Duration FromSeconds(double seconds)
        {
            return new Duration(seconds);
        }

        /// <summary>
        /// Values come only from FromSeconds, Empty or Zero. No range check is applied, so negative
        /// durations are allowed.
        /// </summary>
        private Duration(double seconds)
        {
            this.DurationSeconds = seconds;
        }

        public Duration Add(Duration value)
        {
            if (this.IsEmpty)
                throw new Exception();

            if (value.IsEmpty)
                throw new Exception();

            return new Duration(this.DurationSeconds + value.DurationSeconds);
        }

        public Duration Subtract(Duration other)
        {
            if (this.IsEmpty)
                throw new Exception();

            if (other.IsEmpty)
                throw new Exception();

            return new Duration(this.DurationSeconds - other.DurationSeconds);
        }

        public bool IsEmpty { get { return this.DurationSeconds == 666.666; } }

        public static bool operator >(Duration a, Duration b)
        {
            return a.DurationSeconds > b.DurationSeconds;
        }

        public static bool operator <(Duration a, Duration b)
        {
            return a.DurationSeconds < b.DurationSeconds;
        }

        public static bool operator >=(Duration a, Duration b)
        {
            return a.DurationSeconds >= b.DurationSeconds;
        }

        public static bool operator <=(Duration a, Duration b)
        {
            return a.DurationSeconds <= b.DurationSeconds;
        }

        public static Duration operator *(Duration a, double value)
        {
            return new Duration(a.DurationSeconds * value);
        }

        public static Duration operator /(Duration a, double value)
        {
            return new Duration(a.DurationSeconds / value);
        }

        public static double operator /(Duration a, Duration b)
        {
            // Ratio of two durations: 90 s / 30 s = 3. A Zero divisor follows double division and
            // gives infinity or NaN.
            return a.DurationSeconds / b.DurationSeconds;
        }
    }
}
