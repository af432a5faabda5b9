/*
 * Holds one chart series: OrthoPoint pairs a date with a value, and OrthoPointCollection keeps the
 * point list together with its bounding OrthoBox, its fill and line colours, and a lookup of the
 * point nearest in time.
 */
using System;
using System.Collections.Generic;
using Obviria.Core;

namespace GenDrawing
{
    public struct OrthoPoint
    {
        public DateTime Date;
        public double Value;

        public OrthoPoint(DateTime date, double value)
        {
            this.Date = date;
            this.Value = value;
        }
    }

    class OrthoPointCollection
    {
        public List<OrthoPoint> Points;
        OrthoBox _OrthoBox;
        internal OrthoBox OrthoBox
        {
            get
            {
                return _OrthoBox;
            }
            set
            {
                _OrthoBox = value;
            }
        }

        GenColor _FillColor;
        public GenColor FillColor
        {
            get
            {
                return _FillColor;
            }
            set
            {
                _FillColor = value;
            }
        }

        GenColor _LineColor;
        public GenColor LineColor
        {
            get
            {
                return _LineColor;
            }
            set
            {
                _LineColor = value;
            }
        }

        /// <summary>
        /// A new series draws a black outline and no fill until its colours are set.
        /// </summary>
        public OrthoPointCollection()
        {
            LineColor = GenColor.Black;
            FillColor = GenColor.Transparent;
        }

        /// <summary>
        /// Finds the index by a linear scan on absolute millisecond distance, and Points must hold
        /// at least one point. The strict comparison keeps the earlier index on ties, so a date
        /// midway between two points returns the first.
        /// </summary>
        public int NearestIndex(DateTime date)
        {
            int index = 0;
            double min = 9.999999e6;
            int count = Points.Count;

            min = Math.Abs((Points[0].Date - date).TotalMilliseconds);

            for (int k = 1; k < count; k++)
            {
                double val = Math.Abs((Points[k].Date - date).TotalMilliseconds);
                if (val < min)
                {
                    min = val;
                    index = k;
                }
            }

            return index;
        }

        public OrthoPoint Get(int index)
        {
            return Points[index];
        }

        /// <summary>
        /// Rebuilds Points from the two arrays, paired by index. The count follows epochDates, so
        /// values must be at least as long. The OrthoBox is recomputed from the new points.
        /// </summary>
        public void InitializeFromArrays(DateTime[] epochDates, double[] values)
        {
            Points = new List<OrthoPoint>();
            int nb = epochDates.Length;
            for (int k = 0; k < nb; k++)
            {
                Points.Add(new OrthoPoint(epochDates[k], values[k]));
            }

            this.OrthoBox = OrthoBox.CreateFromPoints(Points);
        }
    }
}
