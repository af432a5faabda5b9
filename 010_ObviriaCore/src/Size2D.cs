/*
 * Integer size compared by value. == and Equals match when Width and Height both match, and
 * GetHashCode combines the same two numbers, so equal sizes hash alike in sets and dictionaries.
 */
using System;
using System.Globalization;

namespace Obviria.Core
{
    /// <summary>
    /// Integer width and height, such as a grid or a bitmap size.
    /// </summary>
    public struct Size2D
    {
        /// <summary>
        /// Default value: Width 0 and Height 0.
        /// </summary>
        public static readonly Size2D Empty;

        public int Width { get; set; }

        public int Height { get; set; }

        public Size2D(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public static bool operator ==(Size2D left, Size2D right)
        {
            return left.Width == right.Width && left.Height == right.Height;
        }

        public static bool operator !=(Size2D left, Size2D right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // A boxed value of another type, or null, gives false.
            return obj is Size2D && this == (Size2D)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Width, Height);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{Width={0}, Height={1}}}", Width, Height);
        }
    }
}
