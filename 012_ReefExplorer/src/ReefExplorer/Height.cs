/*
 * Mirrors Distance for vertical lengths: a meter value in a struct, with Add and Subtract guarded
 * against the Empty marker, and three text formats for display. Comparison and scaling operators
 * act on DistanceMeter directly, and dividing two heights gives a plain ratio.
 */
using System;
using System.Diagnostics;
using Obviria.Core;

namespace ReefExplorer
{
    [DebuggerDisplay("{ ((int)(10.00*DistanceMeter))/10.00 }m")]
    public struct Height
    {
        /// <summary>
        /// Empty and Zero are declared as Distance, not Height. What IsEmpty recognises is a Height
        /// built with FromMeter from the same marker value.
        /// </summary>
        public static readonly Distance Empty = Distance.FromMeter(666.666);
        public static readonly Distance Zero = Distance.FromMeter(0);

        public double DistanceMeter;

        public static Height FromMeter(double meter)
        {
            return new Height(meter);
        }

        private Height(double meter)
        {
            this.DistanceMeter = meter;
        }

        public Height Add(Height value)
        {
            if (this.IsEmpty)
                throw new Exception();

            if (value.IsEmpty)
                throw new Exception();

            return new Height(this.DistanceMeter + value.DistanceMeter);
        }

        public Height Subtract(Height other)
        {
            if (this.IsEmpty)
                throw new Exception();

            if (other.IsEmpty)
                throw new Exception();

            // No sign check is made: subtracting a larger height gives a negative value.
            return new Height(this.DistanceMeter - other.DistanceMeter);
        }

        public bool IsEmpty { get { return this.DistanceMeter == 666.666; } }

        public string FormatteMeter()
        {
            string str = "---m";
            if (!this.IsEmpty)
            {
                // Under 10 m the value gets two decimals, otherwise one, and it is left-padded to
                // 5 characters with no unit: 2.5 gives " 2.50".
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
                // Under 100 m the value keeps decimals, and from 100 up it is truncated: 0.8 gives
                // "0.80m", 15.4 gives "15.4m" and 180.7 gives "180m". The text is then padded to 5
                // on the left or right depending on addSpacesBefore, and longer text such as
                // "12000m" is not cut.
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
                // The cast truncates toward zero; above 1000 m only whole kilometers remain, so
                // 2750 m prints "  2km".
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

        public static bool operator >(Height a, Height b)
        {
            return a.DistanceMeter > b.DistanceMeter;
        }

        public static bool operator <(Height a, Height b)
        {
            return a.DistanceMeter < b.DistanceMeter;
        }

        public static bool operator >=(Height a, Height b)
        {
            return a.DistanceMeter >= b.DistanceMeter;
        }

        public static bool operator <=(Height a, Height b)
        {
            return a.DistanceMeter <= b.DistanceMeter;
        }

        public static Height operator *(Height a, double value)
        {
            return new Height(a.DistanceMeter * value);
        }

        public static Height operator /(Height a, double value)
        {
            return new Height(a.DistanceMeter / value);
        }

        public static double operator /(Height a, Height b)
        {
            // Unitless ratio, for example 30 m / 10 m = 3.
            return a.DistanceMeter / b.DistanceMeter;
        }
    }
}
