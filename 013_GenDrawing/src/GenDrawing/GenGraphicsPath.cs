/*
 * Holds integer polygon outlines from ClipperLib and turns them into one Skia path, with each
 * inner list becoming a closed polygon.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using Obviria.Core;

namespace GenDrawing
{
    public class GenGraphicsPath
    {
        private List<List<ClipperLib.IntPoint>> _Pathes;

        public List<List<ClipperLib.IntPoint>> Pathes
        {
            get{
                return _Pathes;
            }
        }

        /// <summary>
        /// Copies the points into float SKPoints. AddPoly with close true joins each last point
        /// back to its first, and an empty outer list gives an empty path.
        /// </summary>
        public SKPath CreatePath()
        {
            SKPath path = new SKPath();
            foreach (var item in this.Pathes)
            {
                List<SKPoint> points = new List<SKPoint>(item.Count);
                foreach (var item2 in item)
                {
                    points.Add(new SKPoint(item2.X, item2.Y));
                }
                path.AddPoly(points.ToArray(), true);
            }

            return path;
        }
    }
}
