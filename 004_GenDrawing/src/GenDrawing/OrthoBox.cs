/*
 * Computes the bounding box of a list of date/value points: the earliest and latest date and the
 * smallest and largest value.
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

        static public OrthoBox CreateFromPoints(List<OrthoPoint> points)
        {
            var orthoBox = new OrthoBox();
            var count = points.Count;
            // Seeds the box from the first point, so an empty list throws here and a single point
            // gives min equal to max.
            orthoBox.MinDate = points[0].Date; orthoBox.MaxDate = points[0].Date;
            orthoBox.MaxValue = points[0].Value; orthoBox.MinValue = points[0].Value;
            for (int i = 1; i < count; i++)
            {
                if (points[i].Date < orthoBox.MinDate)
                    orthoBox.MinDate = points[i].Date;
                if (points[i].Date > orthoBox.MaxDate)
                    orthoBox.MaxDate = points[i].Date;
                if (points[i].Value < orthoBox.MinValue)
                    orthoBox.MinValue = points[i].Value;
                if (points[i].Value > orthoBox.MaxValue)
                    orthoBox.MaxValue = points[i].Value;
            }
            return orthoBox;
        }
    }
}
