/*
 * A mutable float point compared by value: == checks X and Y exactly, and Equals and GetHashCode
 * agree with it. Adding or subtracting a Size2DF shifts the point by its width and height.
 * Distance, rounding and offsets give new values.
 */
using System;
using System.Globalization;

namespace Obviria.Core
{
    /// <summary>
    /// Floating-point 2D point, in pixels or grid cells. The origin (0, 0) is the same as Empty.
    /// </summary>
    public struct Point2DF
    {
        public static readonly Point2DF Empty;

        public float X { get; set; }

        public float Y { get; set; }

        public Point2DF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public bool IsEmpty
        {
            get { return X == 0f && Y == 0f; }
        }

        /// <summary>
        /// Nearest integer point, halves away from zero.
        /// </summary>
        public Point2D ToPoint2DRound()
        {
            // Example: (2.5, -2.5) gives (3, -3), where the default rounding to even would give
            // (2, -2).
            return new Point2D((int)Math.Round(X, MidpointRounding.AwayFromZero), (int)Math.Round(Y, MidpointRounding.AwayFromZero));
        }

        public float Distance(Point2DF other)
        {
            float dx = other.X - X;
            float dy = other.Y - Y;
            // Euclidean length, for example (0, 0) to (3, 4) gives 5.
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Returns a moved copy; this point is left as it is.
        /// </summary>
        public Point2DF Offset(float dx, float dy)
        {
            return new Point2DF(X + dx, Y + dy);
        }

        public static Point2DF operator +(Point2DF pt, Size2DF sz)
        {
            return new Point2DF(pt.X + sz.Width, pt.Y + sz.Height);
        }

        public static Point2DF operator -(Point2DF pt, Size2DF sz)
        {
            return new Point2DF(pt.X - sz.Width, pt.Y - sz.Height);
        }

        public static bool operator ==(Point2DF left, Point2DF right)
        {
            // Exact float comparison, so points a rounding error apart count as different, and a
            // NaN coordinate makes a point unequal to itself.
            return left.X == right.X && left.Y == right.Y;
        }

        public static bool operator !=(Point2DF left, Point2DF right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is Point2DF && this == (Point2DF)obj;
        }

        public override int GetHashCode()
        {
            // Built from the same X and Y that == compares, so equal points hash alike.
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            // Doubled braces print literal braces, as in {X=1.5, Y=2}, and the decimal separator
            // follows the current culture.
            return string.Format(CultureInfo.CurrentCulture, "{{X={0}, Y={1}}}", X, Y);
        }
    }
}
