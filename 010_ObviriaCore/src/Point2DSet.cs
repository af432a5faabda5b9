/*
 * Holds grid points in a HashSet, so a point added twice, judged by Point2D's equality, is kept
 * once. Adding another set merges its points in, and enumeration passes straight to the hash set,
 * in no set order.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obviria.Core
{
    /// <summary>
    /// Set of grid points, each held once.
    /// </summary>
    public class Point2DSet : IEnumerable<Point2D>
    {
        public HashSet<Point2D> Points { get; private set; } = new HashSet<Point2D>();

        public void Add(Point2D pt)
        {
            Points.Add(pt);
        }

        public void Add(Point2DSet other)
        {
            // UnionWith adds each point of other not held yet; other is left unchanged.
            Points.UnionWith(other.Points);
        }

        public bool Contains(Point2D pt)
        {
            return Points.Contains(pt);
        }

        public IEnumerator<Point2D> GetEnumerator()
        {
            return Points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
