/*
 * Holds a triangulated surface whose vertices carry a lat/lon position and an altitude, and burns
 * it into a DataMatrix. Rasterize first maps every vertex into the matrix's pixel space, keeping
 * its altitude as Z. It then scans each triangle's clipped bounding box and, for every pixel
 * centre inside the triangle, writes the altitude interpolated from the three vertices. Pixels
 * that no triangle covers keep their previous value, and where triangles share a pixel the later
 * one in the list wins.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obviria.Core
{
    [DebuggerDisplay("Min={MinMaxAltitude.Min} Max={MinMaxAltitude.Max} ")]
    public class Tin
    {
        [DebuggerDisplay("Altitude = {A.Altitude} {B.Altitude} {C.Altitude}")]
        public class Triangle
        {
            public LatLon3D A;
            public LatLon3D B;
            public LatLon3D C;

            public Triangle(LatLon3D a, LatLon3D b, LatLon3D c)
            {
                A = a;
                B = b;
                C = c;
            }
        }

        /// <summary>
        /// A vertex in pixel space, with its altitude as Z.
        /// </summary>
        public struct TrianglePixPoint
        {
            public float X;
            public float Y;
            public float Z;

            public TrianglePixPoint(float x, float y, float z)
            {
                X = x;
                Y = y;
                Z = z;
            }

            public TrianglePixPoint(Point2DF pt, float z)
            {
                this.X = pt.X;
                this.Y = pt.Y;
                this.Z = z;
            }

            public Point2DF Pt { get { return new Point2DF(X, Y); } }
        }

        /// <summary>
        /// The bounding box is computed once here, so Rasterize can cull and clip a triangle
        /// without recomputing it per pixel.
        /// </summary>
        public struct TrianglePix
        {
            public TrianglePixPoint A;
            public TrianglePixPoint B;
            public TrianglePixPoint C;
            public double MinX;
            public double MinY;
            public double MaxX;
            public double MaxY;

            public TrianglePix(TrianglePixPoint a, TrianglePixPoint b, TrianglePixPoint c)
            {
                A = a;
                B = b;
                C = c;
                MinX = Math.Min(Math.Min(A.X, B.X), C.X);
                MaxX = Math.Max(Math.Max(A.X, B.X), C.X);
                MinY = Math.Min(Math.Min(A.Y, B.Y), C.Y);
                MaxY = Math.Max(Math.Max(A.Y, B.Y), C.Y);
            }
        }

        public List<Triangle> Triangles { get; private set; }

        public Tin(List<Triangle> triangles)
        {
            Triangles = triangles;
        }

        /// <summary>
        /// Scans every vertex of every triangle; an empty Triangles list throws on the first index.
        /// </summary>
        private MinMax MinMaxAltitude
        {
            get
            {
                var min = Triangles[0].A.Altitude;
                var max = min;
                foreach (var t in Triangles)
                {
                    min = Math.Min(min, t.A.Altitude);
                    min = Math.Min(min, t.B.Altitude);
                    min = Math.Min(min, t.C.Altitude);

                    max = Math.Max(max, t.A.Altitude);
                    max = Math.Max(max, t.B.Altitude);
                    max = Math.Max(max, t.C.Altitude);
                }

                return new MinMax(min, max);
            }
        }

        public void Rasterize(DataMatrix matrix)
        {
            var pixelTriangles = new List<TrianglePix>();

            foreach (var t in Triangles)
            {
                // matrix.PosToPointF gives the fractional x,y that the loop below compares with
                // the matrix width and height.
                var pixPointA = new TrianglePixPoint(matrix.PosToPointF(t.A.LatLon), t.A.Altitude);
                var pixPointB = new TrianglePixPoint(matrix.PosToPointF(t.B.LatLon), t.B.Altitude);
                var pixPointC = new TrianglePixPoint(matrix.PosToPointF(t.C.LatLon), t.C.Altitude);

                var tpix = new TrianglePix(pixPointA, pixPointB, pixPointC);
                pixelTriangles.Add(tpix);
            }

            var width = matrix.Width;
            var height = matrix.Height;
            var data = matrix.Data;

            foreach (var t in pixelTriangles)
            {
                // Skip a triangle whose box lies entirely left of, right of, above or below the
                // matrix.
                if (t.MaxX < 0)
                {
                    continue;
                }
                if (t.MinX >= width)
                {
                    continue;
                }
                if (t.MaxY < 0)
                {
                    continue;
                }
                if (t.MinY >= height)
                {
                    continue;
                }

                // Clamp the box to valid pixel indices; the int cast truncates, so a box from 2.7
                // to 5.2 scans columns 2 to 5.
                var minX = Math.Max(0, (int)t.MinX);
                var maxX = Math.Min(width - 1, (int)t.MaxX);
                var minY = Math.Max(0, (int)t.MinY);
                var maxY = Math.Min(height - 1, (int)t.MaxY);

                var v0 = t.A.Pt;
                var v1 = t.B.Pt;
                var v2 = t.C.Pt;

                for (int y = minY; y <= maxY; ++y)
                {
                    for (int x = minX; x <= maxX; ++x)
                    {
                        // Each pixel is sampled at its centre, e.g. pixel (3, 4) at (3.5, 4.5).
                        double px = x + 0.5;
                        double py = y + 0.5;

                        // Cheap rejection against the unclamped box before the edge tests: with
                        // the box 2.7 to 5.2, column 2 (centre 2.5) and column 5 (centre 5.5) are
                        // dropped here.
                        if (px < t.MinX || px > t.MaxX)
                        {
                            continue;
                        }
                        if (py < t.MinY || py > t.MaxY)
                        {
                            continue;
                        }

                        var p = new Point2DF((float)px, (float)py);

                        // A centre counts as inside only when all three edge values are zero or
                        // positive, which holds for triangles whose vertices wind one way. A
                        // triangle wound the other way gives negative values everywhere and writes
                        // nothing. Points on an edge are kept.
                        var w0 = edgeFunction(v1, v2, p);
                        if (w0 < 0)
                        {
                            continue;
                        }
                        var w1 = edgeFunction(v2, v0, p);
                        if (w1 < 0)
                        {
                            continue;
                        }
                        var w2 = edgeFunction(v0, v1, p);
                        if (w2 < 0)
                        {
                            continue;
                        }

                        // The same function applied to the vertices gives the whole-triangle value
                        // that turns the three edge values into weights summing to 1.
                        var area = edgeFunction(v0, v1, v2);

                        var z0 = t.A.Z;
                        var z1 = t.B.Z;
                        var z2 = t.C.Z;

                        w0 /= area;
                        w1 /= area;
                        w2 /= area;

                        // Barycentric blend: a centre on vertex A gives weights 1, 0, 0 and
                        // altitude z0, and the centroid gives the mean of the three altitudes.
                        var interpolatedz = w0 * z0 + w1 * z1 + w2 * z2;

                        // Row-major index into the flat grid, overwriting whatever was there.
                        data[x + y * width] = interpolatedz;
                    }
                }
            }
        }

        /// <summary>
        /// Twice the signed area of triangle a, b, c; its sign tells which side of line a-b point c
        /// lies on. For a=(0,0), b=(0,1), c=(1,0) it gives 1*1 - 0*0 = 1.
        /// </summary>
        private static float edgeFunction(Point2DF a, Point2DF b, Point2DF c)
        {
            return (c.X - a.X) * (b.Y - a.Y) - (c.Y - a.Y) * (b.X - a.X);
        }
    }
}
