using System;
using System.Globalization;

namespace Obviria.Core
{
    /// <summary>
    /// Integer rectangle: Left = X, Top = Y, Right = X + Width and Bottom = Y + Height, both excluded.
    /// </summary>
    public struct Rectangle2D
    {
        public static readonly Rectangle2D Empty;

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public Rectangle2D(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rectangle2D(Point2D location, Size2D size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        /// <summary>
        /// Rectangle at the origin.
        /// </summary>
        public Rectangle2D(Size2D size)
            : this(0, 0, size.Width, size.Height)
        {
        }

        public int Left { get { return X; } }

        public int Top { get { return Y; } }

        public int Right { get { return X + Width; } }

        public int Bottom { get { return Y + Height; } }

        public Point2D Location
        {
            get { return new Point2D(X, Y); }
            set { X = value.X; Y = value.Y; }
        }

        public Size2D Size
        {
            get { return new Size2D(Width, Height); }
            set { Width = value.Width; Height = value.Height; }
        }

        public Point2D Center
        {
            get { return new Point2D(X + Width / 2, Y + Height / 2); }
        }

        public bool IsEmpty
        {
            get { return Width <= 0 || Height <= 0; }
        }

        public bool Contains(Point2D pt)
        {
            return X <= pt.X && pt.X < Right && Y <= pt.Y && pt.Y < Bottom;
        }

        public bool Contains(Point2DF pt)
        {
            return X <= pt.X && pt.X < Right && Y <= pt.Y && pt.Y < Bottom;
        }

        /// <summary>
        /// Returns a copy grown by margin on every side.
        /// </summary>
        public Rectangle2D Inflate(int margin)
        {
            return new Rectangle2D(X - margin, Y - margin, Width + 2 * margin, Height + 2 * margin);
        }

        /// <summary>
        /// Returns the smallest copy whose corners span pt: (10, 10, 0, 0) grown by (14, 10) gives
        /// (10, 10, 4, 0), so its centre is the middle of the two points.
        /// </summary>
        public Rectangle2D Inflate(Point2D pt)
        {
            int left = Math.Min(Left, pt.X);
            int top = Math.Min(Top, pt.Y);
            int right = Math.Max(Right, pt.X);
            int bottom = Math.Max(Bottom, pt.Y);
            return new Rectangle2D(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Returns a copy moved by shift.
        /// </summary>
        public Rectangle2D Shift(Size2D shift)
        {
            return new Rectangle2D(X + shift.Width, Y + shift.Height, Width, Height);
        }

        public Rectangle2DF ToRectangle2DF()
        {
            return new Rectangle2DF(X, Y, Width, Height);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{X={0},Y={1},Width={2},Height={3}}}", X, Y, Width, Height);
        }
    }
}
