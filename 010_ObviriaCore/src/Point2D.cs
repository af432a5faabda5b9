/*
 * Represents an integer grid point with neighbour steps, arithmetic with Size2D and a compact text
 * form. Formatte writes "x,y" in the invariant culture, or "#" for the empty point (0, 0), and
 * TryParse reads both back, so the pair round-trips. Point2DConverter plugs that same text form
 * into the TypeConverter system.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Obviria.Core
{
    [ComVisible(true)]
    public struct Point2D
    {
        /// <summary>
        /// Never assigned, so it is (0, 0), which is also what IsEmpty tests.
        /// </summary>
        public static readonly Point2D Empty;

        private int x;
        private int y;

        public bool IsEmpty
        {
            get { return (x == 0 && y == 0); }
        }

        public int X
        {
            get { return x; }
            set { x = value; }
        }

        public int Y
        {
            get { return y; }
            set { y = value; }
        }

        public Point2D(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Up adds 1 to Y and Down subtracts 1, so Y grows upward in these helpers.
        /// </summary>
        public Point2D Up { get { return new Point2D(X, Y + 1); } }

        public Point2D UpLeft { get { return new Point2D(X - 1, Y + 1); } }

        public Point2D UpRight { get { return new Point2D(X + 1, Y + 1); } }

        public Point2D Down { get { return new Point2D(X, Y - 1); } }

        public Point2D DownLeft { get { return new Point2D(X - 1, Y - 1); } }

        public Point2D DownRight { get { return new Point2D(X + 1, Y - 1); } }

        public Point2D Left { get { return new Point2D(X - 1, Y); } }
        public Point2D Right { get { return new Point2D(X + 1, Y); } }

        public Point2DF ToPoint2DF()
        {
            return new Point2DF(X, Y);
        }

        /// <summary>
        /// Lets a Point2D be passed wherever a Point2DF is expected, with the same values
        /// ToPoint2DF gives.
        /// </summary>
        public static implicit operator Point2DF(Point2D p)
        {
            return new Point2DF(p.X, p.Y);
        }

        public static Point2D operator +(Point2D pt, Size2D sz)
        {
            return Point2D.Add(pt, sz);
        }

        public static Point2D operator +(Point2D pt, Point2D pt2)
        {
            return Point2D.Add(pt, pt2);
        }

        public static Point2D operator -(Point2D pt, Size2D sz)
        {
            return Point2D.Subtract(pt, sz);
        }

        public static bool operator ==(Point2D left, Point2D right)
        {
            return (left.X == right.X) && (left.Y == right.Y);
        }

        public static bool operator !=(Point2D left, Point2D right)
        {
            return !(left == right);
        }

        public static Point2D Add(Point2D pt, Size2D sz)
        {
            return new Point2D(pt.X + sz.Width, pt.Y + sz.Height);
        }

        public static Point2D Add(Point2D pt, Point2D pt2)
        {
            return new Point2D(pt.X + pt2.X, pt.Y + pt2.Y);
        }

        public Point2D Multiply(float x, float y)
        {
             // Each product is truncated toward zero: (3, -3).Multiply(0.5f, 0.5f) gives (1, -1).
             return new Point2D((int)(this.X * x), (int)(this.Y * y));
        }

        public static Point2D Subtract(Point2D pt, Size2D sz)
        {
            return new Point2D(pt.X - sz.Width, pt.Y - sz.Height);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Point2D))
                return false;

            var comp = (Point2D)obj;
            // The type check always holds for a boxed Point2D, so only X and Y decide equality in
            // practice.
            return comp.X == this.X &&
                   comp.Y == this.Y &&
                   comp.GetType().Equals(this.GetType());
        }

        public override int GetHashCode()
        {
            // Uses ValueType's default, which is built from the field values, so equal points hash
            // alike.
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // For display only, in the current culture as "{X=3, Y=4}"; TryParse does not read
            // this form.
            return string.Format(CultureInfo.CurrentCulture, "{{X={0}, Y={1}}}", x, y);
        }

        public static bool TryParse(string text, out Point2D Point2DFixed)
        {
            Point2DFixed = Empty;
            bool bRet = false;
            try
            {
                // "#" parses as Empty with success. Anything else must split on ',' into exactly
                // two invariant integers; NumberStyles.Integer allows surrounding spaces, so "3,
                // -4" gives (3, -4). On failure the result stays Empty, and a null text throws in
                // Split and returns false from the catch.
                if (text == "#")
                {
                    bRet = true;
                    Point2DFixed = Empty;
                }
                else
                {
                    string[] SplittedText = text.Split(new[] { ',' });
                    if (SplittedText.Length == 2)
                    {
                        int x;
                        bRet = int.TryParse(SplittedText[0], System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out x);
                        if (bRet)
                        {
                            int y;
                            bRet = int.TryParse(SplittedText[1], System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out y);
                            if (bRet)
                            {
                                Point2DFixed = new Point2D(x, y);
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return bRet;
        }

        public string Formatte()
        {
            // Writes (0, 0) as "#" and (-2, 5) as "-2,5".
            string str = "#";
            if (this.IsEmpty)
            {
                str = "#";
            }
            else
            {
                str = string.Format(CultureInfo.InvariantCulture, "{0},{1}", this.X, this.Y);
            }
            return str;
        }

        public bool IsNeighbor(Point2D other)
        {
            // True when both coordinates differ by at most one, which covers the eight side and
            // diagonal neighbours and the point itself.
            if (this.X < other.X - 1) return false;
            if (this.X > other.X + 1) return false;
            if (this.Y < other.Y - 1) return false;
            if (this.Y > other.Y + 1) return false;

            return true;
        }
    }

    public class Point2DConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// If we can convert from string, return a Point2D
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            object obj = null;

            // It is contained as a string of numbers separated by commas

            string str = value as string;
            // An empty or unparseable string leaves obj null, so the base converter decides the
            // result.
            if (!string.IsNullOrEmpty(str))
            {
                Point2D Point2DFixed;
                if (Point2D.TryParse(str, out Point2DFixed))
                {
                    obj = Point2DFixed;
                }
            }
            return obj ?? base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// If we can convert to string, take the string
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            object obj = null;

            // Only Point2D values are formatted here; anything else goes to the base converter.
            if (value is Point2D)
            {
                obj = ((Point2D)value).Formatte();
            }
            return obj ?? base.ConvertTo(context, culture, value, destinationType);
        }


    }
}
