using System.Collections.Generic;
using System.Linq;

namespace Obviria.Core
{
    /// <summary>
    /// Ordered chain of grid points.
    /// </summary>
    public class Polyline2D : List<Point2D>
    {
        /// <summary>
        /// Joins pieces end to end: two pieces are joined when an end of one is the same cell as,
        /// or a neighbour of, an end of the other, reversing a piece when needed. Repeats until no
        /// pair joins. Empty pieces are dropped.
        /// </summary>
        public static IEnumerable<Polyline2D> Stitch(List<Polyline2D> pieces)
        {
            List<Polyline2D> result = pieces.Where(p => p.Count > 0).Select(p => new Polyline2D(p)).ToList();
            bool joined = true;
            while (joined)
            {
                joined = false;
                for (int i = 0; i < result.Count && !joined; i++)
                {
                    for (int j = i + 1; j < result.Count && !joined; j++)
                    {
                        Polyline2D merged = Join(result[i], result[j]);
                        if (merged != null)
                        {
                            result[i] = merged;
                            result.RemoveAt(j);
                            joined = true;
                        }
                    }
                }
            }
            return result;
        }

        private Polyline2D(IEnumerable<Point2D> points) : base(points)
        {
        }

        public Polyline2D()
        {
        }

        private static Polyline2D Join(Polyline2D a, Polyline2D b)
        {
            IEnumerable<Point2D> ra = Enumerable.Reverse(a);
            IEnumerable<Point2D> rb = Enumerable.Reverse(b);
            if (a[a.Count - 1].IsNeighbor(b[0])) return Concat(a, b);
            if (a[a.Count - 1].IsNeighbor(b[b.Count - 1])) return Concat(a, rb);
            if (a[0].IsNeighbor(b[b.Count - 1])) return Concat(b, a);
            if (a[0].IsNeighbor(b[0])) return Concat(rb, a);
            return null;
        }

        /// <summary>
        /// A cell shared by both ends is kept once.
        /// </summary>
        private static Polyline2D Concat(IEnumerable<Point2D> first, IEnumerable<Point2D> second)
        {
            Polyline2D res = new Polyline2D(first);
            foreach (Point2D pt in second)
            {
                if (res[res.Count - 1] != pt) res.Add(pt);
            }
            return res;
        }
    }
}
