/*
 * Stores triangles as three indices into a shared PointCloud and expands them into a Tin whose
 * triangles hold the points themselves.
 */
using System.Collections.Generic;

namespace Obviria.Core
{
    public class TinIndexed
    {
        public class Triangle
        {
            public int IndexPointA;
            public int IndexPointB;
            public int IndexPointC;

            public Triangle(int indexPointA, int indexPointB, int indexPointC)
            {
                IndexPointA = indexPointA;
                IndexPointB = indexPointB;
                IndexPointC = indexPointC;
            }
        }

        public PointCloud PointCloud { get; private set; }
        public List<Triangle> Triangles { get; private set; }

        public TinIndexed(PointCloud pointCloud, List<Triangle> triangles)
        {
            this.PointCloud = pointCloud;
            Triangles = triangles;
        }

        public Tin ToTin()
        {
            var lst = new List<Tin.Triangle>();
            foreach (var t in Triangles)
            {
                // Each index is looked up in PointCloud.Points, so an index outside it fails the
                // conversion; a point used by several triangles is looked up once per use.
                var ta = new Tin.Triangle(this.PointCloud.Points[t.IndexPointA], this.PointCloud.Points[t.IndexPointB], this.PointCloud.Points[t.IndexPointC]);
                lst.Add(ta);
            }
            return new Tin(lst);
        }

    }

}
