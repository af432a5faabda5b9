using System;

namespace Obviria.Core
{
    /// <summary>
    /// Half plan
    /// </summary>
    public class HalfPlan
    {
        private Point2DF _P;
        private Point2DF _Dir;
        private int _AheadSign;

        /// <summary>
        /// The line passes through p with direction dirLine, stored as that point and direction, so a
        /// vertical direction (X = 0) works too.
        /// </summary>
        public HalfPlan(Point2DF p, Point2DF dirLine, Point2DF pointWhichIsInside)
        {
            _P = p;
            _Dir = dirLine;
            // The side holding pointWhichIsInside fixes the sign that IsAhead compares against.
            _AheadSign = AheadSign(pointWhichIsInside);
        }

        /// <summary>
        /// Returns the sign of the position with respect to the infinite emanating vector in which this half plane defines. 
        /// </summary>
        private int AheadSign(Point2DF pt)
        {
            // half plane defining in 2D: https://math.stackexchange.com/a/274728/289706
            double res = (double)_Dir.Y * (pt.X - _P.X) - (double)_Dir.X * (pt.Y - _P.Y);
            // Points on the line give 0, so they never match a nonzero inside sign.
            return Math.Sign(res);
        }

        public bool IsAhead(Point2DF pt)
        {
            return AheadSign(pt) == _AheadSign;
        }
    }
}
