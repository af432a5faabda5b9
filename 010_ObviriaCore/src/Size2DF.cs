/*
 * Float counterpart of Size2D. Any Size2D converts to it implicitly, with no loss for usual sizes,
 * and dividing by a number scales both sides at once.
 */
using System;
using System.Globalization;

namespace Obviria.Core
{
    /// <summary>
    /// Floating-point width and height.
    /// </summary>
    public struct Size2DF
    {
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

        /// <summary>
        /// Float division: (10, 4) / 4 gives (2.5, 1); a zero divisor gives infinities or NaN, not
        /// an exception.
        /// </summary>
        public static Size2DF operator /(Size2DF size, float divisor)
        {
            return new Size2DF(size.Width / divisor, size.Height / divisor);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{Width={0}, Height={1}}}", Width, Height);
        }
    }
}
