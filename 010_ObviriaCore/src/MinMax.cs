/*
 * Represents an immutable float range. The pair (0, 0) doubles as Empty, so a real range at
 * exactly zero looks empty, and Extend, Contains and IsEmpty all treat it that way. Ceil and Floor
 * clamp both bounds and always return a new instance.
 */
using System;
using System.Diagnostics;

namespace Obviria.Core
{
    [DebuggerDisplay("Min/Max : {Min}/{Max}")]
    public class MinMax
    {
        public static readonly MinMax Empty = new MinMax(0, 0);

        public float Min { get; private set; }

        public float Max { get; private set; }

        public MinMax(float min, float max)
        {
            this.Min = min;
            this.Max = max;
        }

        public bool IsEmpty
        {
            get
            {
                return this.Min == 0 && this.Max == 0;
            }
        }

        public float Size
        {
            get
            {
                return Max - Min;
            }
        }

        /// <summary>
        /// Empty.Extend(5) gives (5,5), and a further Extend(-2) gives (-2,5); a value already
        /// inside the range returns this. Empty.Extend(0) stays (0,0), so a following Extend(3)
        /// gives (3,3), not (0,3).
        /// </summary>
        public MinMax Extend(float value)
        {
            float newMin = this.Min;
            float newMax = this.Max;
            bool changed = false;

            if (IsEmpty)
            {
                newMin = value;
                newMax = value;
                changed = true;
            }
            else
            {
                if (value > newMax)
                {
                    changed = true;
                    newMax = value;
                }
                if (value < newMin)
                {
                    changed = true;
                    newMin = value;
                }
            }

            if (!changed) return this;
            return new MinMax(newMin, newMax);
        }

        public MinMax Ceil(float value)
        {
            // Clamps from above: (2,8).Ceil(5) gives (2,5) and (6,8).Ceil(5) gives (5,5).
            var newMin = this.Min > value ? value : this.Min;
            var newMax = this.Max > value ? value : this.Max;
            return new MinMax(newMin, newMax);
        }

        public MinMax Floor(float value)
        {
            // Clamps from below: (2,8).Floor(5) gives (5,8).
            var newMin = this.Min < value ? value : this.Min;
            var newMax = this.Max < value ? value : this.Max;
            return new MinMax(newMin, newMax);
        }

        #region operators and equivalence
        public override int GetHashCode()
        {
            // Truncated to int; equal ranges give equal hashes.
            return (int)(1234.234 * this.Min + 562.2345 * this.Max);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MinMax);
        }

        public bool Equals(MinMax other)
        {
            if ((object)other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return this.Min == other.Min &&
                     this.Max == other.Max;
        }

        public static bool operator ==(MinMax left, MinMax right)
        {
            if (ReferenceEquals(left, right))
                return true;

            // Two nulls are equal through ReferenceEquals; a null left side against a non-null
            // right side is unequal.
            if ((object)left == null)
                return false;

            return left.Equals(right);
        }

        public static bool operator !=(MinMax left, MinMax right)
        {
            if (ReferenceEquals(left, right))
                return false;

            if ((object)left == null)
                return true;

            return !left.Equals(right);
        }
        #endregion

        public bool Contains(MinMax other)
        {
            // Bounds are inclusive, and an empty range neither contains nor is contained: (1,5) is
            // in (0,10), but (0,0) is not in (-1,1).
            if (this.IsEmpty) return false;
            if (other.IsEmpty) return false;
            if (other.Min < this.Min) return false;
            if (other.Max > this.Max) return false;
            return true;
        }
    }
}
