/*
 * Represents an area as a GenGraphicsPath and applies Clipper boolean operations to it. Union,
 * Exclude and Intersect replace the held path with the result, while Simplify returns a new region
 * clipped to a bitmap's bounds. IsFull and IsVisible query the geometry directly. The other
 * queries rasterise it: FillBitmap draws the polygons into a GenBitmap, CreateMatrix reads that
 * bitmap back as one bool per pixel, and GetCoveredPercentage and FillMatrix build on that matrix.
 * Regions start from FromPath or FromRectangle, which set the held path.
 */
using System;
using System.Collections.Generic;
using ClipperLib;
using Obviria.Core;
using Core = Obviria.Core;

namespace GenDrawing
{
    public class GenRegion : IDisposable
    {
        // Fields

        private GenGraphicsPath _Path;

        // Static Ctor

        public static GenRegion FromPath(GenGraphicsPath path)
        {
            GenRegion region = new GenRegion();
            // The region keeps the caller's path object itself, so disposing the region also
            // clears that path for anyone else holding it.
            region._Path = path;
            return region;
        }

        public static GenRegion FromRectangle(Rectangle2D rectangle)
        {
            GenRegion region = new GenRegion();
            region._Path = new GenGraphicsPath(rectangle);

            return region;
        }
        public SkiaSharp.SKRegion CreateSKRegion()
        {
            var path = _Path.CreatePath();
            // The SkiaSharp path is built fresh from the current polygons on each call.
            return new SkiaSharp.SKRegion(path);
        }
        public void Dispose()
        {
            _Path.Dispose();
            _Path = null;
        }

        /// <summary>
        /// A Simple version for using Clip function
        /// </summary>
        public GenRegion ClipToSimplify(Size2D bitmapSize)
        {
            return this.Simplify(bitmapSize);
        }

        public float GetCoveredPercentage(int sizePixel)
        {
            // Rasterises the region into a sizePixel by sizePixel square using the even-odd rule.
            bool[] matrice = CreateMatrix(new Size2D(sizePixel, sizePixel), true);

            int count = sizePixel * sizePixel;
            int coveredCount = 0;
            for (int i = 0; i < count; i++)
            {
                if (matrice[i])
                {
                    coveredCount++;
                }
            }

            // Example: sizePixel 10 gives 100 pixels; 25 covered pixels yield 25.0.
            return 100.0f * coveredCount / count;
        }

        static void InsertXInScan(Dictionary<long, List<float>> ys, IntPoint pt2)
        {
            if (!ys.TryGetValue(pt2.Y, out var list))
            {
                list = new List<float>();
                ys[pt2.Y] = list;
            }
            list.Add(pt2.X);
        }

        public GenRegion Simplify(Size2D bitmapSize)
        {
            // Simplify
            GenGraphicsPath otherPath = new GenGraphicsPath(new Rectangle2D(0, 0, bitmapSize.Width, bitmapSize.Height));

            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            Clipper c = new Clipper();
            c.AddPaths(_Path.Pathes, PolyType.ptSubject, true);
            c.AddPaths(otherPath.Pathes, PolyType.ptClip, true);
            // With even-odd for both operands, areas where subject polygons overlap an even number
            // of times count as empty.
            c.Execute(ClipType.ctIntersection, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

            // Returns a new region; this one keeps its path unchanged.
            return FromPath(new GenGraphicsPath(solution));
        }

        public void Union(GenRegion other, bool mysteriousPositive = false)
        {
            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            Clipper c = new Clipper();
            c.AddPaths(_Path.Pathes, PolyType.ptSubject, true);
            c.AddPaths(other._Path.Pathes, PolyType.ptClip, true);

            // pftPositive counts areas with positive winding as filled, so overlapping polygons of
            // the same orientation merge instead of cancelling as they do under even-odd.
            var fillType = mysteriousPositive ? PolyFillType.pftPositive : PolyFillType.pftEvenOdd;
            c.Execute(ClipType.ctUnion, solution, fillType, fillType);

            // The previous path is replaced, not disposed, and other is left as it was; Exclude
            // and Intersect below behave the same way.
            this._Path = new GenGraphicsPath(solution);
        }

        public void Exclude(GenRegion other)
        {
            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            Clipper c = new Clipper();
            c.AddPaths(_Path.Pathes, PolyType.ptSubject, true);
            c.AddPaths(other._Path.Pathes, PolyType.ptClip, true);
            // Keeps the parts of this region that other does not cover.
            c.Execute(ClipType.ctDifference, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

            this._Path = new GenGraphicsPath(solution);
        }

        public void Intersect(GenRegion other)
        {
            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            Clipper c = new Clipper();
            c.AddPaths(_Path.Pathes, PolyType.ptSubject, true);
            c.AddPaths(other._Path.Pathes, PolyType.ptClip, true);
            c.Execute(ClipType.ctIntersection, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

            this._Path = new GenGraphicsPath(solution);
        }

        public bool IsFull(Size2D size)
        {
            // first of all, we search for border no covered
            int count = 4;
            List<IntPoint> intPolygone = new List<IntPoint>(count);
            intPolygone.Add(new IntPoint(0, 0));
            // The rectangle ends at the last pixel index rather than at Width and Height as in
            // Simplify; size 100x50 gives corners (0,0) to (99,49).
            intPolygone.Add(new IntPoint(size.Width - 1, 0));
            intPolygone.Add(new IntPoint(size.Width - 1, size.Height - 1));
            intPolygone.Add(new IntPoint(0, size.Height - 1));
            List<List<IntPoint>> baseBorder = new List<List<IntPoint>>();
            baseBorder.Add(intPolygone);


            List<List<IntPoint>> borders = new List<List<IntPoint>>();

            Clipper c = new Clipper();
            c.AddPaths(baseBorder, PolyType.ptSubject, true);
            c.AddPaths(_Path.Pathes, PolyType.ptClip, true);
            // Whatever remains of the rectangle after subtracting the region is uncovered area, so
            // any remaining polygon means the region is not full.
            c.Execute(ClipType.ctDifference, borders, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

            bool isFull = true;
            if (borders.Count > 0)
            {
                isFull = false;
            }
            return isFull;
        }


        public bool IsVisible(Point2D pt)
        {
            // Polygon 0 is the main polygon.
            // Following polygon are inner surface - keyhole polygon
            int count = 0;
            IntPoint ipt = new IntPoint(pt.X, pt.Y);
            foreach (var polygon in _Path.Pathes)
            {
                // PointInPolygon returns 0 outside, 1 inside and -1 on an edge, so a point on a
                // boundary counts as inside that polygon.
                var state = Clipper.PointInPolygon(ipt, polygon);
                if(state != 0)
                    count++;
            }

            // Parity test: inside only the outer polygon gives 1, so the point is visible; inside
            // the outer polygon and one hole gives 2, so it is not.
            count = count % 2;
            var visible = false;
            if (count == 1)
            {
                visible = true;
            }
            else
            {
                visible = false;
            }
            return visible;
        }

        public unsafe bool[] CreateMatrix(Size2D size, bool alternateMode = true)
        {
            // matrix created is linear
            bool[] matrix = new bool[size.Width * size.Height];

            int count = size.Width;
            {
                using (var bmp = CreateBitmap(size, alternateMode))
                {
                    int stride;
                    var ptr = bmp.GetPointerBGRA(out stride);
                    // Integer division, so any stride from 4*Width up to 5*Width-1 passes; each
                    // row is still read from its own stride offset, so row padding is skipped.
                    if (stride / size.Width != 4)
                    {
                        throw new Exception("Pb with algorithm. Image should be 4 bytes per pixel");
                    }
                    for (int yPixel = 0; yPixel < size.Height; yPixel++)
                    {
                        byte* cPtr = ptr + yPixel * stride;
                        for (int xPixel = 0; xPixel < size.Width; xPixel++)
                        {
                            var blue = *cPtr;
                            // Only the first byte of each pixel, blue in BGRA order, is tested,
                            // and any nonzero value counts as inside; the default fill color is
                            // white.
                            var inside = *cPtr > 0;
                            cPtr = cPtr + 4;

                            // Row-major layout: pixel (x, y) sits at x + y*Width.
                            matrix[xPixel + yPixel * count] = inside;
                        }
                    }
                }
            }

            return matrix;
        }

        public void FillMatrix(Core.DataMatrix matrix, float value)
        {
            var data = matrix.Data;
            var width = matrix.Width;
            var height = matrix.Height;

            var rectMatrix = new Rectangle2D(0, 0, width, height);
            var insideMatrice = CreateMatrix(matrix.Size, true);
            int index = 0;
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    // Only covered pixels receive value; all others keep their old data. index
                    // runs row by row as in CreateMatrix, so data must be width*height row-major
                    // and matrix.Size must match width and height.
                    if (insideMatrice[index])
                    {
                        data[index] = value;
                    }
                    index++;
                }
            }
        }

        public GenBitmap CreateBitmap(Size2D size, bool alternateMode = true, GenColor? nullableColor = null)
        {
            // The caller owns the returned bitmap; CreateMatrix disposes it with a using block.
            GenBitmap bitmap = GenBitmap.FromSize(size);
            FillBitmap(bitmap, alternateMode, nullableColor);
            return bitmap;
        }

        public void FillBitmap(GenBitmap bmp, bool alternateMode = true, GenColor? nullableColor = null)
        {
            var color = GenColor.White;
            if (nullableColor != null)
            {
                color = nullableColor.Value;
            }

            using (var graphics = GenGraphics.FromImage(bmp))
            {
                List<Core.Point2DF> ptList = new List<Core.Point2DF>();
                // All polygons go into one point list. It starts at the origin, walks each polygon
                // and closes it back to its first point, then returns to the origin before the
                // next polygon. The spokes to and from (0,0) run along the same line both ways, so
                // they add no area of their own, and a single FillPolygon call fills every
                // polygon.
                ptList.Add(new Core.Point2DF(0, 0));
                foreach (var polygone in _Path.Pathes)
                {
                    int count = polygone.Count;
                    for (int i = 0; i < count; i++)
                    {
                        var intPt = polygone[i];
                        ptList.Add(new Core.Point2DF((float)(int)intPt.X, (float)(int)intPt.Y));
                    }
                    //close the loop
                    var intFirstPt = polygone[0];
                    ptList.Add(new Core.Point2DF((float)(int)intFirstPt.X, (float)(int)intFirstPt.Y));
                    ptList.Add(new Core.Point2DF(0, 0));
                }

                var ptArray = ptList.ToArray();

                // Alternate is the even-odd rule, the same rule the clipping calls use; Windings
                // is the nonzero alternative.
                var type = alternateMode ? GenGraphics.FillType.Alternate : GenGraphics.FillType.Windings;
                graphics.FillPolygon(ptArray, color, type);
            }
        }

        public GenRegion Clone()
        {
            // Deep copy, so the clone and this region can be changed or disposed independently.
            return GenRegion.FromPath(_Path.Clone());
        }
    }
}
