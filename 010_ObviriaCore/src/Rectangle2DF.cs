/*
 * Plain float rectangle whose edges, centre and corner are computed from X, Y, Width and Height on
 * each read. Contains treats the right and bottom edges as outside, IntersectsWith needs real
 * overlap, and Intersect works on the same bounds but keeps edge contact. Because this is a
 * struct, in-place changes made on a copy, such as one returned by a property, leave the original
 * as it was.
 */
using System;
using System.Globalization;

namespace Obviria.Core
{
    /// <summary>
    /// Floating-point rectangle: Left = X, Top = Y, Right = X + Width, Bottom = Y + Height.
    /// Inflate, Offset and Intersect change this rectangle in place.
    /// </summary>
    public struct Rectangle2DF
    {
        /// <summary>
        /// Default value, all fields zero, so IsEmpty is true; Intersect assigns it when there is
        /// no overlap.
        /// </summary>
        public static readonly Rectangle2DF Empty;

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public Rectangle2DF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rectangle2DF(Point2DF location, Size2DF size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public float Left { get { return X; } }

        public float Top { get { return Y; } }

        public float Right { get { return X + Width; } }

        public float Bottom { get { return Y + Height; } }

        public Point2DF Location
        {
            get { return new Point2DF(X, Y); }
            set { X = value.X; Y = value.Y; }
        }

        public Size2DF Size
        {
            get { return new Size2DF(Width, Height); }
            set { Width = value.Width; Height = value.Height; }
        }

        public Point2DF BottomRight { get { return new Point2DF(Right, Bottom); } }

        public Point2DF Center { get { return new Point2DF(X + Width / 2f, Y + Height / 2f); } }

        public bool IsEmpty
        {
            get { return Width <= 0 || Height <= 0; }
        }

        public bool Contains(Point2DF pt)
        {
            // Half-open test: for (0, 0, 10, 10), (9.9, 5) is inside but (10, 5) is not.
            return X <= pt.X && pt.X < Right && Y <= pt.Y && pt.Y < Bottom;
        }

        public bool IntersectsWith(Rectangle2DF rect)
        {
            // Strict comparisons, so rectangles that only share an edge do not intersect: (0, 0,
            // 10, 10) and (10, 0, 5, 5) gives 10 < 10, false.
            return rect.X < Right && X < rect.Right && rect.Y < Bottom && Y < rect.Bottom;
        }

        /// <summary>
        /// Grows this rectangle by dx on the left and right and dy on the top and bottom.
        /// </summary>
        public void Inflate(float dx, float dy)
        {
            // A negative dx or dy shrinks the rectangle; shrinking past zero leaves a negative
            // size, which IsEmpty reports.
            X -= dx;
            Y -= dy;
            Width += 2 * dx;
            Height += 2 * dy;
        }

        public void Offset(float dx, float dy)
        {
            X += dx;
            Y += dy;
        }

        public void Offset(Point2DF pt)
        {
            Offset(pt.X, pt.Y);
        }

        /// <summary>
        /// Keeps only the part shared with rect; Empty when they do not overlap.
        /// </summary>
        public void Intersect(Rectangle2DF rect)
        {
            float left = Math.Max(X, rect.X);
            float right = Math.Min(Right, rect.Right);
            float top = Math.Max(Y, rect.Y);
            float bottom = Math.Min(Bottom, rect.Bottom);
            // The >= keeps edge contact: (0, 0, 10, 10) with (10, 0, 5, 5) gives (10, 0, 0, 10),
            // zero wide and so IsEmpty, rather than Empty.
            this = (right >= left && bottom >= top) ? new Rectangle2DF(left, top, right - left, bottom - top) : Empty;
        }

        public override string ToString()
        {
            // Uses the current culture, so the decimal separator follows the device's settings.
            return string.Format(CultureInfo.CurrentCulture, "{{X={0},Y={1},Width={2},Height={3}}}", X, Y, Width, Height);
        }
    }
}
