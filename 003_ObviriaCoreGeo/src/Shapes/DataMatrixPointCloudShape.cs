/*
 * Draws the values of one data matrix as labelled points: a black-ringed white disc at each shown
 * cell, with the value written over it. The text is coloured by a per-value delegate or by a fixed
 * colour. Draw thins the grid until shown cells are at least 60 pixels apart. It skips cells
 * outside the canvas or inside an optional clip zone, writes column indices along the top for the
 * first drawn row, and writes row indices at the left. A matrix under 50 pixels across and down
 * gets only a green outline.
 */
using System;
using Obviria.Core;
using GenDrawing;
using Obviria.CoreGeo.DNS;
using Obviria.Core.Data;

namespace Obviria.CoreGeo.Shapes
{
    public class DataMatrixPointCloudShape : IShape
    {
        public delegate GenColor ValueToColorDelegate(float value);

        ValueToColorDelegate _ColorDelegate;
        GenColor _FixedColor;
        DataMatrix _Matrix;

        /// <summary>
        /// When non-zero, Draw draws nothing at all once neighbouring cells are closer than this
        /// many pixels.
        /// </summary>
        public int DeclutterDeltaPixel { get; set; }
        public object BusinessObject { get; set; }

        bool _DrawAxis = true;
        /// <summary>
        /// Empty by default, meaning no clipping; set through SetZoneToClip.
        /// </summary>
        BoundingBox _ZoneToClip = BoundingBox.Empty;

        /// <summary>
        /// With a delegate, each value's label colour comes from it, and _FixedColor stays Empty.
        /// </summary>
        public DataMatrixPointCloudShape(DataMatrix matrix, ValueToColorDelegate colorDelegate)
        {
            _Matrix = matrix;
            _ColorDelegate = colorDelegate;
            _FixedColor = GenColor.Empty;
        }
        public DataMatrixPointCloudShape(DataMatrix matrix, GenColor fixedColor)
        {
            _Matrix = matrix;
            _ColorDelegate = null;
            _FixedColor = fixedColor;
        }

        public void SetZoneToClip(BoundingBox zoneToClip)
        {
            _ZoneToClip = zoneToClip;
        }

        public void Draw(IGeoCanvas canvas, GenGraphics genGraphics)
        {
            BoundingBox bb = _Matrix.BoundingBox;


            Rectangle2DF positionFull = canvas.PosToPixel(bb, out Rectangle2DF positionForMatrix2);

            Rectangle2DF zoneToClipInPixels;
            Rectangle2DF zoneToClipInPixels2;

            // Both placements of the clip zone are kept, so points in a wrapped copy are excluded
            // too.
            if (!_ZoneToClip.IsEmpty)
            {
                zoneToClipInPixels = canvas.PosToPixel(_ZoneToClip, out zoneToClipInPixels2);
            }
            else 
            { 
                zoneToClipInPixels = Rectangle2DF.Empty;
                zoneToClipInPixels2 =Rectangle2DF.Empty;
            }
            Double deltaV = positionFull.Width;
            if (!positionForMatrix2.IsEmpty)
                deltaV += positionForMatrix2.Width;
            if (deltaV < 50  && positionFull.Height <50 )
            {
                genGraphics.DrawRectangle(positionFull, GenColor.Green, 1);
                return;
            }

            LatLon pos;
            // calcul de le largeur d'une maille
            pos = _Matrix.PointToPos(new Point2D(0, 0));
            Point2DF position1 = canvas.PosToPixel(pos);
            pos = _Matrix.PointToPos(new Point2D(1, 0));
            Point2DF position2 = canvas.PosToPixel(pos);
            // sert a tester la pertinence a tracer les valeurs des abscisses selon le width du pixel
            var pixelDeltaV = position2.X - position1.X;
            var clutterLevel = DeclutterDeltaPixel;
            if (clutterLevel!=0 && pixelDeltaV < clutterLevel)
            {
                return;
            }
            // Spacing is clamped to at least 1, then doubled until it reaches 60, doubling the
            // step each time. A 12-pixel spacing becomes 96 with a step of 8; anything under 1
            // pixel ends at 64 with a step of 64.
            if (pixelDeltaV <1)
            {
                pixelDeltaV = 1;
            }
            int skipping = 1;
            while (pixelDeltaV <60)
            {
                pixelDeltaV *=2;
                skipping *=2;

            }

            float[] verticalPixelLines = new float[_Matrix.Size.Width];
            for (int i = 0; i < _Matrix.Size.Width; i++)
            {
                
                var v1 = _Matrix.PointToPos(new Point2D(i, 0));
                var px = canvas.PosToPixel(v1).X;
                verticalPixelLines[i] = px;
            }
            var numberOfVerticalLines = _Matrix.Size.Width;
            bool firstDone = false;
            // Rows advance by the step and columns are filtered by index below, so only cells
            // whose row and column are both multiples of the step are drawn.
            for (int i = 0; i < _Matrix.Size.Height; i+=skipping)
            {
                pos = _Matrix.PointToPos(new Point2D(0, i));
                Point2DF rowPixel = canvas.PosToPixel(pos);
                if (rowPixel.Y < 0) continue;
                if (rowPixel.Y > canvas.CanvasSize.Height) continue;

                bool labelsDrawnOnRow = false;
                for (int w = 0; w < numberOfVerticalLines; w++)
                {
                    if (verticalPixelLines[w] < 0) continue;
                    if (verticalPixelLines[w] > canvas.CanvasSize.Width) continue;
                    var v1 = new Point2DF(verticalPixelLines[w], rowPixel.Y);

                    // Clip tests run before the step filter, so a clipped cell never triggers the
                    // column labels.
                    if (zoneToClipInPixels.Contains(v1)) continue;
                    if (zoneToClipInPixels2.Contains(v1)) continue;

                    if (w % skipping != 0)
                        continue;

                    // Column labels are written until a row has drawn at least one point, so they
                    // appear once, at the top of the canvas, for the first visible row.
                    if (!firstDone)
                    {
                        genGraphics.DrawText(w.ToString(), "Arial", 8 , GenColor.Black,
                          new Point2DF(v1.X + 1, 1), false);

                        genGraphics.DrawText(w.ToString(), "Arial",8 ,
                         GenColor.Red, new Point2DF(v1.X, 0), false);
                        labelsDrawnOnRow = true;
                    }


                    // Every shown cell gets a disc, NoData or not: a black disc of radius 3 under
                    // a white one of radius 2, both scaled by GlobalScale.
                    float value = _Matrix.GetValue(new Point2D(w, i));
                    float radius = 3* GlobalScale.Scale;
                    genGraphics.FillEllipse(new Rectangle2DF(v1.X - radius, v1.Y - radius, radius * 2, radius * 2), GenColor.Black);

                    radius -= 1 * GlobalScale.Scale;
                    genGraphics.FillEllipse(new Rectangle2DF(v1.X - radius, v1.Y-radius, radius * 2, radius * 2), GenColor.White);

                    // Cells equal to NoData keep only the disc. Otherwise the format depends on
                    // magnitude: below 10, two decimals (3.14159 gives 3.14); below 100, one
                    // decimal (42.37 gives 42.4); above that, no decimals.
                    if (value != DataMatrix.NoData)
                    {
                        string label = 
                            Math.Abs(value) < 10 ?
                            string.Format("{0:0.00}",value) :
                            Math.Abs(value) < 100 ?
                            string.Format("{0:00.0}", value) :
                            string.Format("{0:0.}", value);

                        // A black copy offset by one pixel is drawn first, as a shadow under the
                        // coloured text.
                        genGraphics.DrawText(label, "Arial", 8 * GlobalScale.Scale, GenColor.Black,
                          new Point2DF(v1.X + 1, v1.Y + 1), false, GenStringAlignment.Center, GenStringAlignment.Center);
                        GenColor drawColor;
                        if (_ColorDelegate != null)
                        {
                            drawColor = _ColorDelegate(value);
                        }
                        else
                        {
                            drawColor = _FixedColor;
                        }
                        genGraphics.DrawText(label, "Arial", 8 * GlobalScale.Scale, drawColor , v1, false, GenStringAlignment.Center, GenStringAlignment.Center);
                    }
                }

                // Row index labels use the same black-shadow-then-red pair at the left edge.
                if (_DrawAxis)
                {
                    genGraphics.DrawText(i.ToString(), "Arial", 8 * GlobalScale.Scale, GenColor.Black, new Point2DF(1, rowPixel.Y + 1), false);

                    genGraphics.DrawText(i.ToString(), "Arial", 8 * GlobalScale.Scale, GenColor.Red, new Point2DF(0, rowPixel.Y), false);
                }
                if (labelsDrawnOnRow)
                    firstDone = true;
            }
        }
        public Obviria.Core.BoundingBox BoundingBox
        {
            get { return _Matrix.BoundingBox; }
        }

        public void Dispose()
        {
            _Matrix = null;
        }
    }
}
