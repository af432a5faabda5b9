/*
 * Holds a point with a height Value, a peak, a date and a rectangle, plus tracking fields (Id,
 * Age, LifeTime, step number) that the trackers fill in later. GetMatchingScore is the cost the
 * trackers minimise when pairing an eye with one from the previous step. Interpolate blends two
 * eyes for in-between times. SwellEyeId is the value-type key that matched eyes share.
 */
using System;

using Obviria.Core;

namespace Obviria.Core
{

    [System.Diagnostics.DebuggerDisplay("({Pt.X},{Pt.Y})=>{Value}")]
    public class SwellEye
    {
        public Point2DF Pt;
        public float Value;
        public Rectangle2DF Rect;
        public SwellEyeId Id;
        public int Age;
        public int LifeTime;
        public float Peak;
        public int EcheanceNumber;

        public DateTime Date;

        /// <summary>
        /// Only position, value, rect, peak and date are set; Id, Age, LifeTime and EcheanceNumber
        /// keep their defaults until a tracker assigns them.
        /// </summary>
        public SwellEye(Point2DF pt, float value, Rectangle2DF rect, float peak, DateTime date)
        {
            Pt = pt;
            Value = value;
            Rect = rect;
            Peak = peak;
            Date = date;
        }

        /// <summary>
        /// Lower is better: Euclidean distance plus the percentage height difference measured
        /// against this eye. Example: this at (0,0) with Value 2 and other at (3,4) with Value 3
        /// give distance 5 and height 100*|1-7/6| ≈ 16.7. Value below 3 scales the distance to
        /// 11.25, for a total of about 27.9. Only this eye's Value picks the denominator and
        /// scaling, so the score is not symmetric.
        /// </summary>
        public double GetMatchingScore(SwellEye other)
        {
            double dx = other.Pt.X - Pt.X;
            double dy = other.Pt.Y - Pt.Y;
            double res = (Math.Sqrt(dx * dx + dy * dy));

            float dHeight1 = 4 + other.Value;
            float dHeight2 = 4 + Value;
            double heightScore = Math.Abs(1-dHeight1 / dHeight2)*100;
            // For eyes above 6 the height difference counts half.
            if (Value > 6)
            {
                heightScore /= 2;
            }

            // Small eyes pay more for distance: below 4 multiplies by 1.5, below 3 by 2.25 in all.
            if (Value < 4)
            {
                res *= 1.5;
            }
            if (Value < 3)
            {
                res *= 1.5;
            }
            return res + heightScore;
        }

        /// <summary>
        /// coef01 0 gives this eye's values and 1 the other's. Position, value, peak and date are
        /// blended linearly, while Rect, Id, Age and LifeTime come from this eye.
        /// </summary>
        public SwellEye Interpolate(SwellEye other, double coef01)
        {
            double newX = Pt.X * (1 - coef01) + other.Pt.X * (coef01);
            double newY = Pt.Y * (1 - coef01) + other.Pt.Y * (coef01);
            float newValue = (float)(Value * (1 - coef01) + other.Value * (coef01));
            Point2DF newPoint = new Point2DF((float)newX, (float)newY);
            float newPeak = (float)(this.Peak * (1 - coef01) + other.Peak * (coef01));

            // The offset is truncated to whole milliseconds before being added to this eye's date.
            TimeSpan ts = other.Date - Date;
            var deltaTimeMS = ts.TotalMilliseconds;
            var newTime = this.Date + new TimeSpan(0, 0, 0, 0, (int)(deltaTimeMS * coef01));

            return new SwellEye(newPoint, newValue, Rect, newPeak, newTime) { Id = Id, Age = Age, LifeTime = LifeTime };
        }
    }

    /// <summary>
    /// Eyes matched across steps share one id; MinorId separates eyes in one step that inherited
    /// the same parent id.
    /// </summary>
    public struct SwellEyeId : IEquatable<SwellEyeId>
    {
        public int MajorId;
        public int MinorId;

        public bool Equals(SwellEyeId other)
        {
            return MajorId == other.MajorId && MinorId == other.MinorId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is SwellEyeId && Equals((SwellEyeId)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply wrap on overflow instead of throwing in a checked build.
            unchecked
            {
                return (MajorId * 397) ^ MinorId;
            }
        }

        public static bool operator ==(SwellEyeId left, SwellEyeId right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SwellEyeId left, SwellEyeId right)
        {
            return !left.Equals(right);
        }
    }
}
