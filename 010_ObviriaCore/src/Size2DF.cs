using System;
using System.Globalization;

namespace Obviria.Core
{
    /// <summary>
    /// Floating-point width and height.
    /// </summary>
    public struct Size2DF : IEquatable<Size2DF>
    {
        public static readonly Size2DF Empty;

        public float Width { get; set; }

        public float Height { get; set; }

        public Size2DF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public static implicit operator Size2DF(Size2D size)
        {
            return new Size2DF(size.Width, size.Height);
        }

        public static Size2DF operator /(Size2DF size, float divisor)
        {
            return new Size2DF(size.Width / divisor, size.Height / divisor);
        }

        public static bool operator ==(Size2DF left, Size2DF right)
        {
            return left.Width == right.Width && left.Height == right.Height;
        }

        public static bool operator !=(Size2DF left, Size2DF right)
        {
            return !(left == right);
        }

        public bool Equals(Size2DF other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Size2DF && this == (Size2DF)obj;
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
