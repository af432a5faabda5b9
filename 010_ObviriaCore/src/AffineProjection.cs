/*
 * Maps between grid pixel coordinates and latitude/longitude with a six-coefficient affine
 * transform held in Coefficients. Slot 0 is the longitude of column 0 and slot 1 the longitude
 * step per column. Slot 3 is the latitude of row 0 and slot 5 the latitude step per row. Slots 2
 * and 4 are cross terms that the conversions ignore. ToString and FromString share one
 * space-separated layout, so a projection written by one can be read back by the other.
 */
using System;


namespace Obviria.Core
{
    public class AffineProjection : IMatrixProjection, IAffineProjection
    {
        public double[] Coefficients { get; set; }

        public AffineProjection(double[] coefficients)
        {
            Coefficients = coefficients;
        }

        public static AffineProjection FromBoundingBox(BoundingBox bb, Size2D matrixSize, bool southUp = false)
        {
            // The steps divide each span by the size minus one, so the box edges fall on the first
            // and last cells. For example, longitudes -10 to 10 over 5 columns give a step of 5,
            // and latitudes 50 to 40 over 3 rows also give 5.
            double lonStep = (bb.BottomRight.Longitude - bb.TopLeft.Longitude) / (matrixSize.Width - 1);
            double latStep = (bb.TopLeft.Latitude - bb.BottomRight.Latitude) / (matrixSize.Height - 1);

            // North-up rows start at the top latitude and step downward: with the box above, the
            // origin is 50, the step -5, and row 2 sits at 40. South-up rows start at the bottom
            // latitude and step upward.
            if (!southUp)
                return new AffineProjection(new double[] { bb.TopLeft.Longitude, lonStep, 0, bb.TopLeft.Latitude, 0, -latStep });
            else
                return new AffineProjection(new double[] { bb.TopLeft.Longitude, lonStep, 0, bb.BottomRight.Latitude, 0, latStep });
        }

        public static AffineProjection FromGeoGrid(GeoGrid grid, bool southUp = false)
        {
            return FromBoundingBox(grid.BoundingBox, grid.Size, southUp);
        }

        public static AffineProjection FromGeoGrid(GeoGrid grid)
        {
            return FromBoundingBox(grid.BoundingBox, grid.Size, false);
        }

        /// <summary>
        /// Unlike the array constructor, this one throws when either step is zero, since
        /// PosToPointF divides by both. The throw comes after Coefficients has been filled.
        /// </summary>
        public AffineProjection(double lat0, double lon0, double dlat, double dlon)
        {
            Coefficients = new double[6];
            Coefficients[0] = lon0;
            Coefficients[1] = dlon;
            Coefficients[2] = 0;
            Coefficients[3] = lat0;
            Coefficients[4] = 0;
            Coefficients[5] = dlat;
            if (dlat == 0.0)
                throw new InvalidOperationException();
            if (dlon == 0.0)
                throw new InvalidOperationException();
        }

        public bool IsSame(AffineProjection other, double tolerance = 0)
        {
            try
            {
                if (other == null)
                    return false;
                bool same = true;
                for (int k = 0; k < 6; k++)
                {
                    // Both values are cast to float before subtracting, so differences below float
                    // precision count as equal even at the default tolerance of zero. An array
                    // shorter than six entries ends in the catch and yields false.
                    if (Math.Abs((float)Coefficients[k] - (float)other.Coefficients[k]) > tolerance)
                        same = false;
                }
                return same;
            }
            catch
            {
                return false;
            }
        }

        public static AffineProjection CreateShifted(IAffineProjection other, Point2DF shiftInPoint)
        {
            double[] k2 = new double[6];
            for (int k = 0; k < 6; k++)
            {
                k2[k] = other.Coefficients[k];
            }
            // The new origin is where pixel (shift.X, shift.Y) mapped before, so pixel (0,0) of
            // the result lands there. For example, a 10-column shift with a step of 0.5 moves the
            // origin longitude by 5.
            k2[0] = k2[0] + k2[1] * shiftInPoint.X;
            k2[3] = k2[3] + k2[5] * shiftInPoint.Y;
            AffineProjection res = new AffineProjection(k2);
            return res;
        }

        public LatLon PointToPos(Point2D pt)
        {
            return PointToPos(pt.ToPoint2DF());
        }

        public LatLon PointToPos(Point2DF pt)
        {
            double xstep = Coefficients[1];
            double ystep = Coefficients[5];
            double originX = Coefficients[0];
            double originY = Coefficients[3];

            double longitude = pt.X * xstep + originX;
            double latitude = pt.Y * ystep + originY;
            return new LatLon(latitude, longitude);
        }

        public Point2D PosToPoint(LatLon position)
        {
            return PosToPointF(position).ToPoint2DRound();
        }

        public Point2DF PosToPointF(LatLon position)
        {
            double xstep = Coefficients[1];
            double ystep = Coefficients[5];
            double originX = Coefficients[0];
            double originY = Coefficients[3];
            // This is the inverse of PointToPos, dividing each offset by its step; the result is
            // then narrowed to float.
            double pixelX = (position.Longitude - originX) / xstep;
            double pixelY = (position.Latitude - originY) / ystep;
            float u = (float)pixelX;
            float v = (float)pixelY;
            return new Point2DF(u, v);
        }

        public void PosToPointF(double latDegree, double lonDegree, out double pixelX, out double pixelY)
        {
            double xstep = Coefficients[1];
            double ystep = Coefficients[5];
            double originX = Coefficients[0];
            double originY = Coefficients[3];
            double u = (lonDegree - originX) / xstep;
            double v = (latDegree - originY) / ystep;
            // The values pass through float, so these doubles carry only float precision, the same
            // as PosToPointF.
            pixelX = (float)u;
            pixelY = (float)v;
        }

        public double GetApproximatePixelSizeMeter(int yInGrid)
        {
            // One degree is taken as 60 nautical miles of 1852 m. The absolute latitude step is
            // scaled by the cosine of the latitude at row yInGrid, column 0.
            double stepDeg = Math.Abs(Coefficients[5]);
            LatLon origin = PointToPos(new Point2DF(0, yInGrid));
            double stepMeter = stepDeg * 60.0 * 1852.0 * Math.Cos(Math.PI * origin.Latitude / 180.0);
            return stepMeter;
        }

        public double OriginX
        {
            get { return Coefficients[0]; }
        }

        public double XStep
        {
            get { return Coefficients[1]; }
        }

        public double OriginY
        {
            get { return Coefficients[3]; }
        }

        public double YStep
        {
            get { return Coefficients[5]; }
        }

        /// <summary>
        /// Re-anchors the transform on the last row and reverses the latitude step, so north-up
        /// becomes south-up or back. For example, origin 50 with step -5 and height 3 becomes
        /// origin 40 with step 5.
        /// </summary>
        public AffineProjection InvertY(int matrixHeight)
        {
            return new AffineProjection(
                new double[] {
                    Coefficients[0],
                    Coefficients[1],
                    Coefficients[2],
                    OriginY + (matrixHeight - 1) * YStep,
                    Coefficients[4],
                    -YStep
                    });
        }

        public override string ToString()
        {
            // Invariant culture keeps a dot as the decimal separator, which is what FromString
            // parses.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
                Coefficients[0],
                Coefficients[1],
                Coefficients[2],
                Coefficients[3],
                Coefficients[4],
                Coefficients[5]);
        }

        public static AffineProjection FromString(string str)
        {
            try
            {
                double[] c = new Double[6];
                // Empty tokens are dropped and only the first six are read; extra tokens are
                // ignored. Fewer tokens, an unparsable number or a null string end in the catch
                // and return null.
                string[] segs = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < 6; i++)
                {
                    c[i] = double.Parse(segs[i], System.Globalization.CultureInfo.InvariantCulture);
                }
                return new AffineProjection(c);
            }
            catch
            {
                return null;
            }
        }

        public string FormatteWithCommas(Size2D size)
        {
            // Uses the current culture and appends the matrix width and height after the six
            // coefficients.
            double[] d = Coefficients;
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7}",d[0],d[1],d[2],d[3],d[4],d[5],size.Width,size.Height);
        }
    }
}
