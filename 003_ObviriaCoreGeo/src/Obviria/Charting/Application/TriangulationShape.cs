/*
 * Draws a triangulated network as red outlines: the constructor computes a latitude/longitude
 * bounding box over all triangle vertices once, and each Draw projects every vertex through the
 * canvas.
 */
using Obviria.Core;
using Obviria.CoreGeo;

namespace Obviria.Charting.Application
{
    class TriangulationShape : IShape
    {
        Tin _Tin;
        BoundingBox _BoundingBox;  // in latitude/longitude

        #region IShape

        /// <summary>
        /// Left null unless set, in which case GeoView skips this shape when hit-testing.
        /// </summary>
        public object BusinessObject { get; set; }

        public TriangulationShape(Tin tin, string uniqueId)
        {
            _Tin = tin;


            ComputeBoundingBox();
        }

        /// <summary>
        /// Run only from the constructor, so later changes to the Tin's triangles are not reflected
        /// in BoundingBox.
        /// </summary>
        private void ComputeBoundingBox()
        {
            _BoundingBox = new BoundingBox();
            foreach (Tin.Triangle t in _Tin.Triangles)
            {
                _BoundingBox.Enlarge(t.A.LatLon);
                _BoundingBox.Enlarge(t.B.LatLon);
                _BoundingBox.Enlarge(t.C.LatLon);
            }
        }

        public void Draw(IGeoCanvas canvas, global::GenDrawing.GenGraphics genGraphics)
        {
            foreach (Tin.Triangle t in _Tin.Triangles)
            {
                Point2DF ptA = canvas.PosToPixel(t.A.LatLon);
                Point2DF ptB = canvas.PosToPixel(t.B.LatLon);
                Point2DF ptC = canvas.PosToPixel(t.C.LatLon);

                // Repeating ptA closes each triangle; edges shared by two triangles are drawn
                // twice.
                Point2DF[] points = { ptA, ptB, ptC, ptA };
                genGraphics.DrawLines(points, global::GenDrawing.GenColor.Red, 1f, false);
            }
        }

        public BoundingBox BoundingBox
        {
            get
            {
                return _BoundingBox;
            }
        }

        #endregion

        public void Dispose()
        {
        }
    }
}
