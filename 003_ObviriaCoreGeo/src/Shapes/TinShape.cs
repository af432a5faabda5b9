/*
 * Wraps an indexed triangle mesh built on a point cloud as a drawable map shape. The constructor
 * scans every point once to build the geographic bounding box. Draw chooses what to render from
 * the canvas pixel size: triangle outlines at fine sizes, plain dots at medium ones, and only
 * altitude labels when very fine. The red bounding rectangle is drawn at every size. Dispose drops
 * the mesh reference and empties the box, so Draw must not run afterwards.
 */
using Obviria.Core;
using Obviria.CoreGeo;
using GenDrawing;

namespace Obviria.CoreGeo.Shapes
{
    public class TinShape : IShape
    {
        TinIndexed _Tin;
        BoundingBox _BoundingBox;

        public object BusinessObject { get; set; }
        public TinShape(TinIndexed tin)
        {
            _Tin = tin;

            // Both ranges start empty and grow with each point; Extend returns the widened range,
            // so the result has to be reassigned.
            MinMax longitudeMinMax = MinMax.Empty;
            MinMax latitudeMinMax = MinMax.Empty;

            foreach (LatLon3D pt in _Tin.PointCloud.Points)
            {
                latitudeMinMax = latitudeMinMax.Extend((float)pt.LatLon.Latitude);
                longitudeMinMax = longitudeMinMax.Extend((float)pt.LatLon.Longitude);
            }

            // The first corner is max latitude with min longitude, the second is min latitude with
            // max longitude; e.g. points (45.1, 5.2) and (45.3, 5.0) give corners (45.3, 5.0) and
            // (45.1, 5.2).
            _BoundingBox = BoundingBox.CreateFromPositionsAndCheck(new LatLon(latitudeMinMax.Max, longitudeMinMax.Min), new LatLon(latitudeMinMax.Min, longitudeMinMax.Max));

            // Draw compares these thresholds against canvas.PixelSize; the smaller the pixel size,
            // the more detail is drawn.
            MaxPixelSizeMeterToDisplayTriangles = 30;
            MaxPixelSizeMeterToDisplayValues = 7;
            MaxPixelSizeMeterToDisplayPoints = 200;
        }

        public int MaxPixelSizeMeterToDisplayTriangles { get; set; }
        public int MaxPixelSizeMeterToDisplayValues { get; set; }
        public int MaxPixelSizeMeterToDisplayPoints { get; set; }


        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            var rectBound = new Obviria.Core.Rectangle2DF(0, 0, canvas.CanvasSize.Width, canvas.CanvasSize.Height); // Boundaries du dessin

            // With the defaults, a pixel size of 50 draws dots (not under 30), 20 draws triangle
            // outlines, and 200 or more draws neither.
            if (canvas.PixelSize < MaxPixelSizeMeterToDisplayPoints)
            {
                if (canvas.PixelSize < MaxPixelSizeMeterToDisplayTriangles)
                {


                    // Every point is projected once, so triangles that share a vertex reuse the
                    // same pixel position by index.
                    List<Obviria.Core.Point2DF> ptsCanvasToDraw = new List<Point2DF>(_Tin.PointCloud.Points.Count);
                    foreach (LatLon3D pt in _Tin.PointCloud.Points)
                    {
                        ptsCanvasToDraw.Add(canvas.PosToPixel(pt.LatLon));
                    }

                    GenColor semiTransparentWhite = GenColor.FromArgb(100, GenColor.White);

                    foreach (var t in _Tin.Triangles)
                    {
                        // Any exception for one triangle is swallowed and the loop moves on to the
                        // next triangle.
                        try
                        {
                            var ptA = ptsCanvasToDraw[t.IndexPointA];
                            var ptB = ptsCanvasToDraw[t.IndexPointB];
                            var ptC = ptsCanvasToDraw[t.IndexPointC];

                            // A triangle is drawn when at least one vertex lies inside the canvas;
                            // a triangle whose vertices all lie outside is skipped.
                            if (rectBound.Contains(ptA)
                                || rectBound.Contains(ptB)
                                || rectBound.Contains(ptC))
                            {
                                // Repeating ptA closes the outline into a triangle.
                                genGraphics.DrawLines(new Point2DF[] { ptA, ptB, ptC, ptA },
                                                        semiTransparentWhite,
                                                        1,
                                                        false);
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
                else
                {
                    // Each dot's rectangle starts at the projected point, so the 2x2 dot sits to
                    // the lower right of the position.
                    var dotSize = new Size2DF(2, 2);
                    foreach (var pt in _Tin.PointCloud.Points)
                    {
                        var ptCanvasToDraw = canvas.PosToPixel(pt.LatLon);
                        if (rectBound.Contains(ptCanvasToDraw))
                        {
                            genGraphics.FillEllipse(new Rectangle2DF(ptCanvasToDraw, dotSize), GenColor.White);
                        }
                    }
                }
            }

            // This test runs apart from the one above: with the defaults, any pixel size under 7
            // also passes the triangle test, so labels are drawn on top of the outlines.
            if (canvas.PixelSize < MaxPixelSizeMeterToDisplayValues)
            {
                foreach (var pt in _Tin.PointCloud.Points)
                {
                    var ptCanvasToDraw = canvas.PosToPixel(pt.LatLon);
                    if (rectBound.Contains(ptCanvasToDraw))
                    {
                        // Altitude is printed with one decimal, e.g. 312.46 shows as 312.5,
                        // anchored at the point's pixel position.
                        genGraphics.DrawText(string.Format("{0:0.0}", pt.Altitude), "Arial", 8, GenColor.White, ptCanvasToDraw, false, GenStringAlignment.Near, GenStringAlignment.Near);
                    }
                }
            }

            // The secondary rectangle is discarded.
            var rectPixelBoundingBox = canvas.PosToPixel(_BoundingBox, out _);
            genGraphics.DrawRectangle(rectPixelBoundingBox, GenColor.Red, 1);
        }

        public BoundingBox BoundingBox
        {
            get
            {
                return _BoundingBox;
            }
        }

        public void Dispose()
        {
            // Draw reads _Tin, so it must not be called after Dispose.
            _Tin = null;
            _BoundingBox = BoundingBox.Empty;
        }
    }
}
