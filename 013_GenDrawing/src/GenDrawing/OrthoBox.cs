/*
 * Finds the axis-aligned bounds of a set of date-value points: the earliest and latest date and
 * the lowest and highest value, each tracked on its own.
 */
using System;
using System.Collections.Generic;

namespace GenDrawing
{
    class OrthoBox
    {
        public DateTime MinDate;
        public DateTime MaxDate;
        public double MinValue;
        public double MaxValue;
        /// <summary>
        /// Seeds all four bounds from the first point and scans the rest, so the list needs at
        /// least one point; an empty list fails at points[0]. Points (day 1, 5) and (day 3, 2) give
        /// dates from day 1 to day 3 and values from 2 to 5.
        /// </summary>
        public static OrthoBox CreateFromPoints(List<OrthoPoint> points)
        {
            OrthoBox box = new OrthoBox();
            int n = points.Count;
            box.MinDate = points[0].Date;
            box.MaxDate = points[0].Date;
            box.MaxValue = points[0].Value;
            box.MinValue = points[0].Value;
            for (int i = 1; i < n; i++)
            {
                if (points[i].Date < box.MinDate)
                {
                    box.MinDate = points[i].Date;
                }
                if (points[i].Date > box.MaxDate)
                {
                    box.MaxDate = points[i].Date;
                }
                if (points[i].Value < box.MinValue)
                {
                    box.MinValue = points[i].Value;
                }
                if (points[i].Value > box.MaxValue)
                {
                    box.MaxValue = points[i].Value;
                }
            }
            return box;
        }
    }
}
