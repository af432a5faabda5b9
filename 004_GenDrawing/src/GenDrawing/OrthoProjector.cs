/*
 * Maps a dated value to a pixel in ClientRectangle by linear interpolation, with the date giving x
 * and the value giving y that grows downward, optionally bending the value axis.
 */
using System;
using Obviria.Core;

namespace GenDrawing
{
    public class OrthoProjector
    {
        public Rectangle2DF ClientRectangle { get; set; }
        public DateTime DateMin;
        public DateTime DateMax;
        public double ValueMin;
        public double ValueMax;
        public bool LogKind;

        public OrthoProjector()
        {
            this.DateMin = DateTime.MinValue;
            this.DateMax = DateTime.MaxValue;
            this.ValueMin = 0;
            this.ValueMax = 0;
        }

        /// <summary>
        /// Maps the 0-to-1 fraction onto a curve: 0 gives -0.0031 and 1 gives about 0.953.
        /// </summary>
        double LogKindFunc(double val)
        {
            //x = x*12
            //-0.00004x4+0.0020x3-0.0371x2+0.306x-0.0031

            val *= 12;
            return -0.00004 * Math.Pow(val, 4) + 0.0020 * Math.Pow(val, 3) - 0.0371 * Math.Pow(val, 2) + 0.306 * val - 0.0031;
        }
       
        /// <summary>
        /// A point midway between DateMin and DateMax, with value 2 in a range of 0 to 8, in a
        /// 300x200 rectangle at the origin gives the pixel (150, 150).
        /// </summary>
        public Point2DF PosToPixel(OrthoPoint pt)
        {
            double deltaX = (pt.Date - DateMin).TotalMilliseconds / (DateMax - DateMin).TotalMilliseconds;
            double x = this.ClientRectangle.X + this.ClientRectangle.Width * deltaX;

            double deltaY = (pt.Value - ValueMin) / (ValueMax - ValueMin);

            if (LogKind)
            {
                deltaY = LogKindFunc(deltaY);
            }

            double y = this.ClientRectangle.Y + (double)this.ClientRectangle.Height * (1 - deltaY);

            return new Point2DF((float)x, (float)y);
        }
    }
}
