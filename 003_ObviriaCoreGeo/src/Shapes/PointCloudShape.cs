/*
 * Draws a free set of points, given as a flat list of longitude, latitude and altitude triples, as
 * small discs on the canvas. Every constructor builds the bounding box from the triples. Draw uses
 * that box to skip an empty cloud and to fall back to a red outline when the cloud covers under 50
 * pixels both across and down. Altitude labels are written only when the cloud spans more than
 * 3000 pixels in either direction, and they are spaced out in drawing order.
 */
using GenDrawing;
using System;
using System.Collections.Generic;
using Obviria.Core;
using Obviria.CoreGeo.DNS;

namespace Obviria.CoreGeo.Shapes
{
    public class PointCloudShape : IShape
    {
        public delegate GenColor ValueToColorDelegate(float value);

        ValueToColorDelegate _ColorDelegate;
        GenColor _FixedColor;
        public object BusinessObject { get; set; }

        /// <summary>
        /// Read in steps of three as longitude, latitude, altitude, so the count is expected to be
        /// a multiple of three.
        /// </summary>
        List<double> _Points = [];
        BoundingBox _BoundingBox;

        /// <summary>
        /// The list is kept by reference, not copied; the delegate colours the altitude labels.
        /// </summary>
        public PointCloudShape(List<double> points, ValueToColorDelegate colorDelegate)
        {
            _Points = points;
            _ColorDelegate = colorDelegate;
            _FixedColor = GenColor.Empty;
            ComputeBoundingBox();
        }
        public PointCloudShape(List<double> points, GenColor fixedColor)
        {
            _Points = points;
            _ColorDelegate = null;
            _FixedColor = fixedColor;
            ComputeBoundingBox();
        }
        /// <summary>
        /// Flattens each cloud point into the same longitude, latitude, altitude order that the
        /// other constructors expect.
        /// </summary>
        public PointCloudShape(PointCloud pointCloud, GenColor fixedColor)
        {
            _Points = [];
            foreach (var point in pointCloud.Points)
            {
                _Points.Add(point.LatLon.Longitude);
                _Points.Add(point.LatLon.Latitude);
                _Points.Add(point.Altitude);
            }
            _ColorDelegate = null;
            _FixedColor = fixedColor;
            ComputeBoundingBox();
        }
        /// <summary>
        /// Starts from the default box and passes each point's latitude and longitude to Enlarge;
        /// altitude plays no part.
        /// </summary>
        void ComputeBoundingBox()
        {
            _BoundingBox = default;
            for (int i = 0; i < _Points.Count; i += 3)
            {
                var lon = _Points[i];
                var lat = _Points[i + 1];
                _BoundingBox.Enlarge(new LatLon(lat, lon));
            }
        }

        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            BoundingBox bb = _BoundingBox;
            if (_BoundingBox.IsEmpty)
            {
                return;
            }


            Rectangle2DF positionFull = canvas.PosToPixel(bb, out Rectangle2DF positionForMatrix2);

            Double deltaV = positionFull.Width;
            if (!positionForMatrix2.IsEmpty)
                deltaV += positionForMatrix2.Width;

            var tooSmall = deltaV < 50 && positionFull.Height < 50;
            // Labels are written only when the cloud spans over 3000 pixels horizontally, with
            // both placements counted, or over 3000 vertically.
            var tooBig = deltaV > 3000 || positionFull.Height > 3000;
            Point2DF lastTextedPixel= Point2DF.Empty;
            var clippingRect = new Rectangle2DF(new Point2DF(0, 0), canvas.CanvasSize);
            if (tooSmall)
            {
                genGraphics.DrawRectangle(positionFull, GenColor.Red, 3);
                return;
            }

            // on fait un dessin en mode point cloud par simple itération sur les points
            for (int i = 0; i < _Points.Count; i += 3)
            {
                var lon = _Points[i];
                var lat = _Points[i + 1];
                var alt = _Points[i + 2];
                var posi = new LatLon(lat, lon);
                var pixel = canvas.PosToPixel(posi);
                // Points whose pixel lies outside the canvas are skipped entirely, including their
                // label.
                if (clippingRect.Contains(pixel))
                {

                    // A label needs a Manhattan distance over 20 pixels from the last labelled
                    // pixel. From (100, 100), a point at (110, 108) is 18 away and gets no label,
                    // while one at (115, 108) is 23 away and does.
                    if (tooBig && Math.Abs(lastTextedPixel.X - pixel.X) + Math.Abs(lastTextedPixel.Y - pixel.Y) > 20)
                    {

                        var label = string.Format("{0:0.0}", alt);
                        // One decimal normally and none beyond plus or minus 100: 12.34 gives
                        // 12.3.
                        if (alt > 100 || alt < -100)
                        {
                            label = string.Format("{0:0.}", alt);
                        }

                        // Four black copies shifted one pixel right, down, left and up form an
                        // outline around the coloured text drawn last.
                        genGraphics.DrawText(label, "Arial", 8 * GlobalScale.Scale, GenColor.Black,
                         new Point2DF(pixel.X + 1, pixel.Y), false);

                        genGraphics.DrawText(label, "Arial", 8 * GlobalScale.Scale, GenColor.Black,
                           new Point2DF(pixel.X, pixel.Y + 1), false);

                        genGraphics.DrawText(label, "Arial", 8 * GlobalScale.Scale, GenColor.Black,
                         new Point2DF(pixel.X - 1, pixel.Y), false);

                        genGraphics.DrawText(label, "Arial", 8 * GlobalScale.Scale, GenColor.Black,
                                new Point2DF(pixel.X, pixel.Y - 1), false);
                        GenColor drawColor;
                        if (_ColorDelegate != null)
                        {
                            drawColor = _ColorDelegate((float)alt);
                        }
                        else
                        {
                            drawColor = _FixedColor;
                        }
                        genGraphics.DrawText(label, "Arial", 8 * GlobalScale.Scale, drawColor, pixel, 
                            false);
                        lastTextedPixel = pixel;
                    }
                    // Every visible point gets its disc whether or not it is labelled: a black one
                    // 3 units wide and a white one 1 unit wide, scaled by GlobalScale.
                    genGraphics.FillEllipse(new Rectangle2DF(pixel.X - 2*GlobalScale.Scale, pixel.Y - 2* GlobalScale.Scale, 3* GlobalScale.Scale, 3* GlobalScale.Scale), GenColor.Black);
                    genGraphics.FillEllipse(new Rectangle2DF(pixel.X - 1* GlobalScale.Scale, pixel.Y - 1* GlobalScale.Scale, 1* GlobalScale.Scale, 1* GlobalScale.Scale), GenColor.White);
                }
            }
        }
        public BoundingBox BoundingBox
        {
            get { return _BoundingBox; }
        }

        /// <summary>
        /// Holds no disposable resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
