/*
 * Holds a set of integer polygons as nested Clipper IntPoint lists, built from float or integer
 * point arrays or from rectangles. Float coordinates are truncated to whole numbers on the way in,
 * so all later clipping works on integer coordinates. CreatePath turns the stored polygons into a
 * SkiaSharp path, one closed polygon per inner list. Clone gives a copy whose lists can change
 * independently. After Dispose the Pathes property returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Core = Obviria.Core;

// this class aim at providing tools to create and hold a List of Polygones - it is a simple wrapper.


namespace GenDrawing
{
    public class GenGraphicsPath : IDisposable
    {
        #region Private Field

        /// <summary>
        /// One inner list per polygon; this is the same list the Pathes property returns, so a
        /// caller that edits it changes this object.
        /// </summary>
        private List<List<IntPoint>> _Pathes;

        #endregion

        #region Ctor

        /// <summary>
        /// Stores the given list itself without copying, so later changes the caller makes to it
        /// show up here.
        /// </summary>
        public GenGraphicsPath(List<List<IntPoint>> pathes)
        {
            _Pathes = pathes;
        }

        public GenGraphicsPath(List<Core.Point2DF[]> polygons)
        {
            _Pathes = new List<List<IntPoint>>();

            foreach (Core.Point2DF[] polygon in polygons)
            {
                int count = polygon.Length;
                List<IntPoint> intPolygone = new List<IntPoint>(count);
                for (int i = 0; i < count; i++)
                {
                    IntPoint itp = new IntPoint();
                    // The cast to int truncates toward zero, e.g. (3.7, -1.5) becomes (3, -1).
                    Convert(ref polygon[i], ref itp);
                    intPolygone.Add(itp);
                }
                // Writes through the Pathes property, which returns the list created just above.
                Pathes.Add(intPolygone);
            }
        }

        public SkiaSharp.SKPath CreatePath()
        {
            SkiaSharp.SKPath path = new SkiaSharp.SKPath();

            foreach (List<IntPoint> polygon in _Pathes)
            {
                var size = polygon.Count;
                List<SkiaSharp.SKPoint> points = new(size);

                foreach (var pt in polygon)
                {
                    points.Add(new SkiaSharp.SKPoint(pt.X, pt.Y));
                }

                // AddPoly closes each polygon by default, so the last point is joined back to the
                // first without being repeated.
                path.AddPoly(points.ToArray());
            }

            return path;
        }

        private static void Convert(ref Core.Point2DF pt, ref IntPoint intPt)
        {
            intPt.X = (int)pt.X;
            intPt.Y = (int)pt.Y;
        }

        private static void Convert(ref Core.Point2D pt, ref IntPoint intPt)
        {
            intPt.X = pt.X;
            intPt.Y = pt.Y;
        }

        public GenGraphicsPath(List<Core.Point2D[]> polygons)
        {
            _Pathes = new List<List<IntPoint>>();

            foreach (Core.Point2D[] polygon in polygons)
            {
                int count = polygon.Length;
                List<IntPoint> intPolygone = new List<IntPoint>(count);
                for (int i = 0; i < count; i++)
                {
                    IntPoint itp = new IntPoint();
                    Convert(ref polygon[i], ref itp);
                    intPolygone.Add(itp);
                }
                Pathes.Add(intPolygone);
            }
        }

        #endregion

        #region Public Method
        /// <summary>
        /// Clone
        /// </summary>
        public GenGraphicsPath Clone()
        {
            // Both levels of list are copied, and IntPoint is a struct, so the new inner lists
            // hold their own point values and editing either path leaves the other alone.
            List<List<IntPoint>> copyPathes = new List<List<IntPoint>>();
            foreach (var path in _Pathes)
            {
                var newPath = new List<IntPoint>();
                newPath.AddRange(path);
                copyPathes.Add(newPath);
            }
            GenGraphicsPath genPath = new GenGraphicsPath(copyPathes);
            return genPath;
        }
        /// <summary>
        /// Spawn a Path from a list of rectangles
        /// </summary>
        public GenGraphicsPath(Core.Rectangle2DF[] rectangles)
        {
            _Pathes = new List<List<IntPoint>>();

            foreach (Core.Rectangle2DF rectangle in rectangles)
            {
                int count = 4;
                List<IntPoint> intPolygone = new List<IntPoint>(count);
                // Corners go in order (X,Top), (Right,Top), (Right,Bottom), (X,Bottom), tracing
                // the rectangle edge by edge.
                intPolygone.Add(new IntPoint(rectangle.X, rectangle.Top));
                intPolygone.Add(new IntPoint(rectangle.Right, rectangle.Top));
                intPolygone.Add(new IntPoint(rectangle.Right, rectangle.Bottom));
                intPolygone.Add(new IntPoint(rectangle.X, rectangle.Bottom));
                Pathes.Add(intPolygone);
            }
        }

        /// <summary>
        /// Spawn a Path from a rectangle
        /// </summary>
        public GenGraphicsPath(Core.Rectangle2D rectangle)
        {
            _Pathes = new List<List<IntPoint>>();

            int count = 4;
            List<IntPoint> intPolygone = new List<IntPoint>(count);
            intPolygone.Add(new IntPoint(rectangle.X, rectangle.Top));
            intPolygone.Add(new IntPoint(rectangle.Right, rectangle.Top));
            intPolygone.Add(new IntPoint(rectangle.Right, rectangle.Bottom));
            intPolygone.Add(new IntPoint(rectangle.X, rectangle.Bottom));
            Pathes.Add(intPolygone);
        }

        public void Dispose()
        {
            // Only drops the reference; afterwards Pathes is null and CreatePath or Clone would
            // fail on it.
            _Pathes = null;
        }
        #endregion

        #region Public Membre

        public List<List<IntPoint>> Pathes { get => _Pathes; }

        #endregion
    }
}
